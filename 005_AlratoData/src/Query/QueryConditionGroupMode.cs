namespace Alrato.Data.Query
{
    /// <summary>
    /// How many of a group's conditions must hold for the group to hold.
    /// </summary>
    public enum QueryConditionGroupMode
    {
        All,
        AtLeastOne,
        OnlyOne
    }
}
