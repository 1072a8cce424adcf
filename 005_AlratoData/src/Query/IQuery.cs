using System;
using System.Collections.Generic;
using DataObjects.NET;

namespace Alrato.Data.Query
{
    /// <summary>
    /// A search over one persisted type, built from conditions; implemented by the stored query
    /// (Alrato.Data.Entities.Query) and the in-memory one (Alrato.Data.Query.Query).
    /// </summary>
    public interface IQuery : IQueryConditionOwner
    {
        Session Session { get; }

        DataObjects.NET.ObjectModel.Type ObjectType { get; }

        string OrderBy { get; set; }

        /// <summary>
        /// Zero means the result is not cached.
        /// </summary>
        TimeSpan CacheTimeout { get; }

        event EventHandler<QueryChangedArgs> QueryChanged;

        T AddCondition<T>(params object[] conditionParameters) where T : class, IQueryCondition;

        string GetOQLString(string filter, IQueryCondition singleCondition);

        List<QueryParameter> GetOQLParameters(IQueryCondition singleCondition);

        QueryResult Execute();

        bool Validates(DataObject o);

        void OnBeforeExecute();

        void OnAfterExecute(Exception exception);

        void DoCancelCheck();

        void OnValidateObjectOnExecuteSearch(ValidateObjectArgs args);
    }
}
