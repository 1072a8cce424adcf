namespace Alrato.Ff.App.Api
{
    /// <summary>
    /// A reminder is a document without members of its own.
    /// </summary>
    public interface IReminder : IDocument
    {
    }
}
