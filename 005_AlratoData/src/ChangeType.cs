namespace Alrato.Data
{
    /// <summary>
    /// What happened to a DataObject.
    /// </summary>
    public enum ChangeType
    {
        Create,
        Change,
        Delete,
        // Other names that callers use for the same changes.
        Remove = Delete,
        Removed = Delete,
        Updated = Change
    }
}
