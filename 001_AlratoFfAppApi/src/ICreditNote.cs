namespace Alrato.Ff.App.Api
{
    /// <summary>
    /// A credit note is a sales document without members of its own.
    /// </summary>
    public interface ICreditNote : ISalesDocument
    {
    }
}
