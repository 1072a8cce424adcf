namespace Alrato.Data.Query
{
    /// <summary>
    /// A condition made of child conditions, combined according to Mode.
    /// </summary>
    public interface IQueryConditionGroup : IQueryCondition, IQueryConditionOwner
    {
        QueryConditionGroupMode Mode { get; }
    }
}
