namespace Alrato.Data.Query
{
    /// <summary>
    /// Something that holds query conditions: a query or a condition group. Change notices from the
    /// conditions are passed up to it.
    /// </summary>
    public interface IQueryConditionOwner
    {
        IQueryConditionList Conditions { get; }

        void OnQueryChanged(object sender, QueryChangedArgs args);
    }
}
