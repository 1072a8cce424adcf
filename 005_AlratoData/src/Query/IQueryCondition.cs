using System.Collections.Generic;
using DataObjects.NET;

namespace Alrato.Data.Query
{
    /// <summary>
    /// One condition of a query. Conditions that support OQL add OQLString and OQLParameters to the
    /// query text; those that need validation are checked object by object after the search.
    /// </summary>
    public interface IQueryCondition
    {
        IQueryConditionOwner Owner { get; set; }

        Operator Operator { get; }

        object Value { get; }

        bool Reverse { get; }

        bool Hidden { get; }

        bool Disabled { get; }

        bool SupportsOQL { get; }

        bool NeedsValidation { get; }

        string OQLString { get; }

        List<QueryParameter> OQLParameters { get; }

        bool Validates(DataObject o);

        /// <summary>
        /// Called with the raw result of the store before any object is validated.
        /// </summary>
        void Initialize(QueryResult qr);
    }
}
