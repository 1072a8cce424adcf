using DataObjects.NET.ObjectModel;

namespace Alrato.Data.Query
{
    /// <summary>
    /// A condition that compares one field of the query's object type with Value.
    /// </summary>
    public interface IQueryFieldCondition : IQueryCondition
    {
        long ID { get; }

        /// <summary>
        /// The name of the field.
        /// </summary>
        string Field { get; }

        /// <summary>
        /// The display name of the field.
        /// </summary>
        string FieldName { get; }

        /// <summary>
        /// The field of the query's object type, or null when it cannot be resolved.
        /// </summary>
        Field FieldObject { get; }
    }
}
