namespace Alrato.Data.Query
{
    /// <summary>
    /// A condition given as raw OQL text.
    /// </summary>
    public interface IQueryOQLCondition : IQueryCondition
    {
        string OQL { get; set; }
    }
}
