using DataObjects.NET;

namespace Alrato.Data.Entities
{
    /// <summary>
    /// A stored owner of stored conditions (a stored query or condition group); the type of
    /// QueryCondition.Owner.
    /// </summary>
    public interface IQueryConditionOwner : IDataObject, Alrato.Data.Query.IQueryConditionOwner
    {
    }
}
