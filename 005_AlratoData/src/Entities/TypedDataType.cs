namespace Alrato.Data.Entities
{
    /// <summary>
    /// Which field of a TypedData holds its value.
    /// </summary>
    public enum TypedDataType
    {
        String,
        Number,
        Decimal,
        DateTime,
        Bool,
        DataObject,
        Object,
        File
    }
}
