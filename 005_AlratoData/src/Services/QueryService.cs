/*
 * Runs IQuery searches against a DataObjects.NET session and builds the OQL text and parameters
 * those searches need. Every ExecuteSearch overload feeds one method. It binds the session,
 * executes the query's OQL with a 120-second command timeout (cached when the query asks), and
 * initializes conditions with the raw result. It then drops objects that fail read permission,
 * in-memory validation or the query's own hook, and pages what is left. Static helpers assemble
 * OQL from enabled conditions, check single objects, compare values per operator and list
 * operators per data type. Condition creation first offers each request to CreateNew subscribers
 * and otherwise falls back to built-in entity types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Alrato.Data.Entities;
using DataObjects.NET;
using DataObjects.NET.Attributes;
using DataObjects.NET.ObjectModel;
using DataObjects.NET.Security;
using Alrato.Data.Query;

namespace Alrato.Data.Services
{
    public abstract class QueryService : DataService
    {
        /// <summary>
        /// Static, so one handler list is shared by every QueryService instance and session.
        /// </summary>
        private static EventHandler<QueryConditionFactoryEventArgs> createNew = null;

        [Transactional(TransactionMode.Leave)]
        public virtual QueryResult ExecuteSearch(IQuery query)
        {
            int resultCount;
            // startIndex 0 and count -1 mean no paging: every validated object is returned.
            return ExecuteSearch(query, null, null, 0, -1, false, out resultCount, null);
        }

        [Transactional(TransactionMode.Leave)]
        public virtual QueryResult ExecuteSearch(IQuery query, QueryResultChangedDelegate queryResultChanged)
        {
            int resultCount;
            return ExecuteSearch(query, null, null, 0, -1, false, out resultCount, queryResultChanged);
        }

        [Transactional(TransactionMode.Leave)]
        public virtual QueryResult ExecuteSearch(IQuery query, int startIndex, int count, bool approxResultCount, out int resultCount)
        {
            return ExecuteSearch(query, null, null, startIndex, count, approxResultCount, out resultCount, null);
        }

        [Transactional(TransactionMode.Leave)]
        public virtual QueryResult ExecuteSearch(IQuery query, string filter)
        {
            int resultCount;
            return ExecuteSearch(query, filter, null, 0, -1, false, out resultCount, null);
        }

        [Transactional(TransactionMode.Leave)]
        public virtual QueryResult ExecuteSearch(IQuery query, IQueryCondition singleCondition)
        {
            int resultCount;
            return ExecuteSearch(query, null, singleCondition, 0, -1, false, out resultCount, null);
        }

        [Transactional(TransactionMode.Leave)]
        public virtual QueryResult ExecuteSearch(IQuery query, string filter, IQueryCondition singleCondition)
        {
            int resultCount;
            return ExecuteSearch(query, filter, singleCondition, 0, -1, false, out resultCount, null);
        }


        public delegate void QueryResultChangedDelegate(QueryResult queryResult, DataObject addedObject);
        /// <summary>
        /// filter is extra OQL that opens the Where clause. A non-null singleCondition replaces the
        /// query's conditions, both in the OQL and in in-memory validation. resultCount counts the
        /// validated objects before paging.
        /// </summary>
        public virtual QueryResult ExecuteSearch(IQuery query, string filter, IQueryCondition singleCondition, int startIndex, int count, bool approxResultCount, out int resultCount, QueryResultChangedDelegate queryResultChanged)
        {
            resultCount = 0;
            Exception exception = null;
            try
            {
                // Only the concrete Query type has the session assigned here; other IQuery
                // implementations are used as they are.
                if (query is Alrato.Data.Query.Query)
                    ((Alrato.Data.Query.Query)query).Session = Session;
                query.OnBeforeExecute();
                // Without an object type an empty result is returned and no OQL is run;
                // OnAfterExecute still runs from the outer finally.
                if (query.ObjectType == null)
                    return new QueryResult(Session);
                DataObjects.NET.Query oqlQuery = Session.CreateQuery(query.GetOQLString(filter, singleCondition));

                // get and add paremeters
                foreach (QueryParameter parameter in query.GetOQLParameters(singleCondition))
                    oqlQuery.Parameters.Add(parameter);

                QueryResult objectsToQuery;
                // Saved so the session's own timeout is restored even when execution throws.
                int currentCommandTimeout = Session.CommandTimeout;
                try
                {
                    // A failure to raise the timeout is swallowed, so the search still runs with
                    // the old value.
                    try
                    {
                        Session.CommandTimeout = 120;
                    }
                    catch
                    {
                    }
                    // A non-zero CacheTimeout routes execution through CacheableQuery. Otherwise
                    // the query runs directly with SyncIndexes.
                    if (query.CacheTimeout != TimeSpan.Zero)
                        objectsToQuery = new CacheableQuery(oqlQuery, query.CacheTimeout).Execute();
                    else
                        objectsToQuery = oqlQuery.Execute(QueryOptions.SyncIndexes);
                }
                finally
                {
                    Session.CommandTimeout = currentCommandTimeout;
                    // Sits in the finally so a cancel request is checked even after an execution
                    // error; the check after the block covers the success path again.
                    query.DoCancelCheck();
                }
                query.DoCancelCheck();

                // Conditions get the full raw result before any object is filtered. With a
                // singleCondition only that condition is initialized.
                if (singleCondition == null)
                    foreach (IQueryCondition condition in query.Conditions)
                        condition.Initialize(objectsToQuery);
                else
                    singleCondition.Initialize(objectsToQuery);

                // The validating conditions are collected once here and not per object. Disabled
                // ones are skipped here, as in the static Validate.
                List<IQueryCondition> onlyMyValidateConditions = new List<IQueryCondition>();
                foreach (IQueryCondition condition in query.Conditions)
                {
                    if (!condition.Disabled && condition.NeedsValidation)
                        onlyMyValidateConditions.Add(condition);
                }
                // Worked out once for the loop. When singleCondition is set, the list above goes
                // unused and the query's own conditions are not checked in memory.
                bool singleConditionNeedsValidation = singleCondition != null && singleCondition.NeedsValidation;

                QueryResult result = new QueryResult(Session);
                foreach (DataObject resultObject in objectsToQuery)
                {
                    // With approxResultCount, the loop stops once startIndex + count objects are
                    // valid and adds all raw objects not yet examined to resultCount without
                    // checking them. Example: 100 raw objects, startIndex 10, count 20, and the
                    // 30th valid object was raw index 49. The loop stops at index 50, so
                    // resultCount = 30 + (100 - 50) = 80. Without the flag every object is checked
                    // and the count is exact.
                    if (approxResultCount && count > -1 && startIndex + count == result.Count)
                    {
                        resultCount += objectsToQuery.Count - objectsToQuery.IndexOf(resultObject);
                        break;
                    }
                    query.DoCancelCheck();
                    // Objects the current user may not read are skipped before validation and are
                    // never counted.
                    if (!resultObject.IsAllowed(DataObjects.NET.Security.Permissions.ReadPermission.Value))
                        continue;

                    bool valid = true;

                    // Stops at the first failing condition, so later conditions are not evaluated
                    // for that object.
                    if (singleCondition == null)
                    {
                        foreach (IQueryCondition condition in onlyMyValidateConditions)
                        {
                            if (!condition.Validates(resultObject))
                            {
                                valid = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        if (singleConditionNeedsValidation)
                        {
                            valid = singleCondition.Validates(resultObject);
                        }
                    }
                    
                    // The query's hook sees the computed verdict and can overturn it either way;
                    // its IsValid decides.
                    ValidateObjectArgs validateObjectArgs = new ValidateObjectArgs(resultObject, valid);
                    query.OnValidateObjectOnExecuteSearch(validateObjectArgs);
                    valid = validateObjectArgs.IsValid;

                    if (valid)
                    {
                        // Counted before paging, so resultCount is the total number of matches,
                        // not the size of the page.
                        resultCount++;
                        result.Add(resultObject);
                        // The callback sees the growing result before paging is applied.
                        if (queryResultChanged != null)
                            queryResultChanged(result, resultObject);
                    }
                }
                // Paging happens after collection. The first startIndex objects are removed, then
                // everything past count is removed. Example: 30 valid objects with startIndex 10
                // and count 5 leave the objects that were at positions 10 to 14.
                for (int i = 0; i < startIndex; i++)
                    result.RemoveAt(0);
                if (count > -1)
                {
                    while (result.Count > count)
                        result.RemoveAt(count);
                }
                return result;
            }
            catch (Exception ex)
            {
                // Captured so OnAfterExecute learns whether the search failed; the bare throw
                // keeps the original stack trace.
                exception = ex;
                throw;
            }
            finally
            {
                query.OnAfterExecute(exception);
            }
        }

        public static string GetOQLString(IQuery query, string filter)
        {
            return GetOQLString(query, filter, null);
        }

        public static string GetOQLString(IQuery query, string filter, IQueryCondition singleCondition)
        {
            // Example: with filter "A = 1" and one enabled, reversed OQL condition "B > 2" the
            // result is "Select distinct T as $query_object Where (A = 1) And not (B > 2)",
            // followed by " Order By ..." when OrderBy is set.
            string oql = "Select distinct " + query.ObjectType.Name + " as $query_object";
            bool bFirst = true;
            if (!string.IsNullOrEmpty(filter))
            {
                oql += " Where (" + filter + ")";
                bFirst = false;
            }
            if (singleCondition != null)
            {
                AddConditionToOql(ref oql, ref bFirst, singleCondition);
            }
            else
            {
                if (query is Entities.Query)
                    ((Entities.Query)query).Conditions.Preload();
                foreach (IQueryCondition condition in query.Conditions)
                {
                    // Disabled conditions contribute no text; GetOQLParameters applies the same
                    // test, so text and parameters stay aligned.
                    if (!condition.Disabled)
                    {
                        AddConditionToOql(ref oql, ref bFirst, condition);
                    }
                }
            }
            if (!string.IsNullOrEmpty(query.OrderBy))
                oql += " Order By " + query.OrderBy;
            return oql;
        }

        private static void AddConditionToOql(ref string oql, ref bool bFirst, IQueryCondition con)
        {
            // A condition without OQL support adds no text here and can only take effect through
            // in-memory validation.
            if (con.SupportsOQL)
            {
                // bFirst is shared by reference across calls: the first clause added opens Where,
                // and each later one is joined with And. A filter has already opened Where.
                if (bFirst)
                {
                    oql += " Where";
                    bFirst = false;
                }
                else
                    oql += " And";
                if (con.Reverse)
                    oql += " not";
                oql += " (" + con.OQLString + ")";
            }
        }

        public static List<QueryParameter> GetOQLParameters(IQuery query, IQueryCondition singleCondition)
        {
            // A singleCondition's own parameter list is returned in place of the query's.
            return singleCondition == null ? GetOQLParameters(query) : singleCondition.OQLParameters;
        }

        public static List<QueryParameter> GetOQLParameters(IQuery query)
        {
            List<QueryParameter> parameters = new List<QueryParameter>();
            if (query is Entities.Query)
                ((Entities.Query)query).Conditions.Preload();
            foreach (IQueryCondition condition in query.Conditions)
            {
                // Uses the same Disabled and SupportsOQL tests as the OQL text, so every parameter
                // belongs to a clause in the query string.
                if (!condition.Disabled && condition.SupportsOQL)
                    parameters.AddRange(condition.OQLParameters);
            }
            return parameters;
        }

        /// <summary>
        /// Checks one object outside a search. Its type must equal or descend from ObjectType, it
        /// must be readable, and every enabled condition must accept it. Unlike ExecuteSearch,
        /// Validates is called whatever NeedsValidation says, and no query hook runs.
        /// </summary>
        public static bool Validate(IQuery query, DataObject o)
        {
            if (o.Type != query.ObjectType && !o.Type.IsDescendantOf(query.ObjectType))
                return false;
            if (!o.IsAllowed(DataObjects.NET.Security.Permissions.ReadPermission.Value))
                return false;
            foreach (IQueryCondition condition in query.Conditions)
            {
                if (!condition.Disabled && !condition.Validates(o))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Custom accessors marked Synchronized so concurrent add and remove calls can't lose a
        /// handler; on static accessors the lock is taken on the type.
        /// </summary>
        public static event EventHandler<QueryConditionFactoryEventArgs> CreateNew
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                createNew = (EventHandler<QueryConditionFactoryEventArgs>)
                    Delegate.Combine(createNew, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                createNew = (EventHandler<QueryConditionFactoryEventArgs>)
                    Delegate.Remove(createNew, value);
            }
        }

        /// <summary>
        /// Handlers are called with a null sender and share one args object, so the last handler to
        /// set NewCondition wins. Otherwise the template's interface picks the entity type, tested
        /// in the order shown, so a template implementing several interfaces gets the first match.
        /// An unknown kind gives null.
        /// </summary>
        public virtual Entities.QueryCondition CreateQueryCondition(Entities.IQueryConditionOwner owner, IQueryCondition template)
        {
            if (createNew != null)
            {
                QueryConditionFactoryEventArgs e = new QueryConditionFactoryEventArgs(Session, owner, template);
                createNew(null, e);
                if (e.NewCondition != null)
                    return e.NewCondition;
            }
            if (template is IQueryFieldCondition)
                return Session.CreateObject<Entities.QueryFieldCondition>(owner, template);
            if (template is IQueryOQLCondition)
                return Session.CreateObject<Entities.QueryOQLCondition>(owner, template);
            if (template is IQueryConditionGroup)
                return Session.CreateObject<Entities.QueryConditionGroup>(owner, template);
            return null;
        }

        [Transactional(TransactionMode.Leave)]
        public virtual T CreateQueryCondition<T>(Entities.IQueryConditionOwner owner, params object[] conditionParameters)
            where T : class, IQueryCondition
        {
            // Requires joins or opens a transaction. CommitOrRollback in the finally commits on
            // success and rolls back with the captured exception.
            TransactionController transController = Session.CreateTransactionController(TransactionMode.Requires);
            Exception exception = null;
            try
            {
                // The owner is put first: for arguments (a, b) the array is [owner, a, b]. Both
                // the event and Session.CreateObject receive this same array.
                object[] parameters = new object[conditionParameters.Length + 1];
                parameters[0] = owner;
                conditionParameters.CopyTo(parameters, 1);
                System.Type t = typeof(T);
                if (createNew != null)
                {
                    QueryConditionFactoryEventArgs e = new QueryConditionFactoryEventArgs(Session, t, parameters);
                    createNew(null, e);
                    // A handler's result is used only when it is a T; anything else, including
                    // null, falls through to the built-in types.
                    if (e.NewCondition is T)
                        return e.NewCondition as T;
                }
                // T must be exactly one of the three interfaces; a concrete class or any other
                // type gives null.
                if (t == typeof(IQueryFieldCondition))
                    return Session.CreateObject<Entities.QueryFieldCondition>(parameters) as T;
                if (t == typeof(IQueryOQLCondition))
                    return Session.CreateObject<Entities.QueryOQLCondition>(parameters) as T;
                if (t == typeof(IQueryConditionGroup))
                    return Session.CreateObject<Entities.QueryConditionGroup>(parameters) as T;
                return null;
            }
            catch (Exception ex)
            {
                exception = ex;
                throw;
            }
            finally
            {
                transController.CommitOrRollback(exception);
            }
        }

        public static string GetOQLOperator(Operator op)
        {
            if (op == Query.Operator.Equal)
                return "=";
            if (op == Query.Operator.NotEqual)
                return "<>";
            // Contains shares Like's LIKE text. RegExp and any operator not listed give null,
            // meaning it has no OQL form here.
            if (op == Query.Operator.Like || op == Query.Operator.Contains)
                return " LIKE ";
            if (op == Query.Operator.GreaterThan)
                return ">";
            if (op == Query.Operator.GreaterThanOrEqual)
                return ">=";
            if (op == Query.Operator.LessThan)
                return "<";
            if (op == Query.Operator.LessThanOrEqual)
                return "<=";
            return null;
        }

        public static bool ValidateValues(object objValue, object queryValue, Operator op)
        {
            // With a null on either side, Equal, >= and <= are true only when both are null, and
            // NotEqual only when exactly one is. Every other operator falls through to false.
            if (objValue == null || queryValue == null)
            {
                if (op == Query.Operator.Equal || op == Query.Operator.GreaterThanOrEqual || op == Query.Operator.LessThanOrEqual)
                    return objValue == queryValue;
                if (op == Query.Operator.NotEqual)
                    return objValue != queryValue;
            }
            else
            {
                // A field held as a long ID is compared against a DataObject by that object's ID.
                if (objValue is long && queryValue is DataObject)
                    queryValue = ((DataObject)queryValue).ID;

                // The query value is converted to the object value's type, so the comparisons
                // below see matching types where conversion succeeds.
                if (objValue.GetType() != queryValue.GetType())
                    queryValue = TypedData.ConvertValue(queryValue, objValue.GetType());
                // Strings are compared case-insensitively by lowering both sides. This lowering
                // also applies to Equal and to the ordering operators below. A RegExp pattern keeps
                // its case and is matched ignoring case.
                if (objValue is string && queryValue is string)
                {
                    objValue = ((string)objValue).ToLower();
                    if (op != Query.Operator.RegExp)
                        queryValue = ((string)queryValue).ToLower();
                    if (op == Query.Operator.Contains)
                        return ((string)objValue).Contains((string)queryValue);
                    // Like becomes an anchored regex in which % matches any run and _ matches one
                    // character. Regex.Escape leaves both untouched, so "a%b_" becomes "^a.*b.$".
                    // Singleline lets % span line breaks.
                    if (op == Query.Operator.Like)
                        return Regex.IsMatch((string)objValue,
                            "^" + Regex.Escape((string)queryValue).Replace("%", ".*").Replace("_", ".") + "$", RegexOptions.Singleline);
                }
                if (op == Query.Operator.Equal || op == Query.Operator.NotEqual)
                {
                    // Byte arrays are compared by content. A query value that is not a byte array
                    // counts as not equal.
                    if (objValue is byte[])
                        return
                          ((queryValue is byte[]) &&
                            ((byte[])objValue).Length == ((byte[])queryValue).Length &&
                            ((byte[])objValue).SequenceEqual((byte[])queryValue)) == (op == Query.Operator.Equal);
                    else
                        return objValue.Equals(queryValue) == (op == Query.Operator.Equal);
                }
                // Non-string values are matched through ToString, and case is ignored only for
                // strings.
                if (op == Query.Operator.RegExp)
                    return Regex.Match(objValue.ToString(), queryValue.ToString(), objValue is string ? RegexOptions.IgnoreCase : RegexOptions.None).Success;
                // Ordering needs an IComparable with the same type on both sides; otherwise the
                // result is false.
                if (objValue is IComparable && objValue.GetType() == queryValue.GetType())
                {
                    switch (op)
                    {
                        case Query.Operator.GreaterThan:
                            return ((IComparable)objValue).CompareTo(queryValue) > 0;
                        case Query.Operator.LessThan:
                            return ((IComparable)objValue).CompareTo(queryValue) < 0;
                        case Query.Operator.GreaterThanOrEqual:
                            // >= and <= are built as a strict comparison or Equals.
                            return ((IComparable)objValue).CompareTo(queryValue) > 0 || Equals(queryValue, objValue);
                        case Query.Operator.LessThanOrEqual:
                            return ((IComparable)objValue).CompareTo(queryValue) < 0 || Equals(queryValue, objValue);
                    }
                }
            }
            // Also reached when Contains or Like is used with values that are not strings.
            return false;
        }

        /// <summary>
        /// Equal and NotEqual are always offered. Strings add ordering, Like, RegExp and Contains;
        /// Number, DateTime and Decimal add ordering only; any other type gets equality alone.
        /// </summary>
        public static List<Operator> GetValidOperators(TypedDataType dataType)
        {
            List<Operator> ops = new List<Operator>();
            ops.Add(Query.Operator.Equal);
            ops.Add(Query.Operator.NotEqual);
            switch (dataType)
            {
                case TypedDataType.String:
                    ops.Add(Query.Operator.LessThan);
                    ops.Add(Query.Operator.LessThanOrEqual);
                    ops.Add(Query.Operator.GreaterThanOrEqual);
                    ops.Add(Query.Operator.GreaterThan);
                    ops.Add(Query.Operator.Like);
                    ops.Add(Operator.RegExp);
                    ops.Add(Operator.Contains);
                    break;
                case TypedDataType.Number:
                case TypedDataType.DateTime:
                case TypedDataType.Decimal:
                    ops.Add(Query.Operator.LessThan);
                    ops.Add(Query.Operator.LessThanOrEqual);
                    ops.Add(Query.Operator.GreaterThanOrEqual);
                    ops.Add(Query.Operator.GreaterThan);
                    break;
            }
            return ops;
        }

        public virtual List<Field> GetQueryableFields(DataObjects.NET.ObjectModel.Type objectType)
        {
            if (objectType == null) throw new ArgumentNullException("objectType");
            List<Field> fields = new List<Field>();
            foreach (Field field in objectType.Fields)
            {
                // Only fields carrying QueryableAttribute are offered.
                object attribute = field.GetAttribute(typeof(QueryableAttribute));
                if (attribute != null)
                    fields.Add(field);
            }
            // Principal and its subclasses also get the Name field, whether or not it carries the
            // attribute.
            if (objectType.SourceType == typeof(Principal) || objectType.SourceType.IsSubclassOf(typeof(Principal)))
            {
                fields.Add(objectType.Fields["Name"]);
            }
            return fields;
        }
    }
}
