namespace Alrato.Data.Query
{
    /// <summary>
    /// How a condition compares a field with its value. Custom is used by conditions that are not
    /// a single comparison (groups and OQL conditions).
    /// </summary>
    public enum Operator
    {
        Equal,
        NotEqual,
        GreaterThan,
        GreaterThanOrEqual,
        LessThan,
        LessThanOrEqual,
        Like,
        Contains,
        RegExp,
        Custom
    }
}
