/*
 * Keeps navigators whose AutoRefresh is on in two static lists, persistent navigator entities by
 * ID and in-memory QueryNavigator instances by reference, and patches their results as objects
 * change. AllowAutoRefresh hooks the static EventService events. Before a delete, the deleted ID
 * is removed and the selection is shifted. After a batch of changes, each affected object is
 * re-checked against the navigator's query. Both handlers work under a SupressTransaction
 * controller. Entity navigators are loaded from the event's session, and in-memory ones are
 * checked only when they share that session. AddSortColumn builds the OrderBy text used by
 * QueryNavigator.RunQuery.
 */
using System;
using Alrato.Data.Services;
using DataObjects.NET;
using System.Collections.Generic;
using Alrato.Data.Entities;
using System.Threading;
using DataObjects.NET.ObjectModel;
using System.Reflection;

namespace Alrato.Data.Query
{
    public class QueryNavigatorManager
    {
        #region Fields

        static bool allowAutoRefresh;
        static readonly List<long> autoRefreshObjectIds = new List<long>();
        static readonly List<QueryNavigator> autoRefreshObjects = new List<QueryNavigator>();

        #endregion

        #region Properties

        public static bool AllowAutoRefresh
        {
            get { return allowAutoRefresh; }
            set
            {
                // Handlers are moved only on an actual change, so setting the same value twice
                // does not subscribe them twice.
                if (allowAutoRefresh != value)
                {
                    if (allowAutoRefresh)
                    {
                        EventService.AfterChanges -= EventService_AfterChanges;
                        EventService.BeforeDeleted -= EventService_BeforeDeleted;
                    }
                    allowAutoRefresh = value;
                    if (allowAutoRefresh)
                    {
                        EventService.AfterChanges += EventService_AfterChanges;
                        EventService.BeforeDeleted += EventService_BeforeDeleted;
                    }
                }
            }
        }

        public static IList<long> AutoRefreshObjectIds
        {
            get { return autoRefreshObjectIds.AsReadOnly(); }
        }

        public static IList<QueryNavigator> AutoRefreshObjects
        {
            get { return autoRefreshObjects.AsReadOnly(); }
        }
        
        #endregion

        #region Event Handlers

        static void EventService_BeforeDeleted(CancelableAutoChangeEventArgs e)
        {
            // Any exception rolls the controller back and is rethrown to the caller that raised
            // the event.
            TransactionController tc = e.Session.CreateTransactionController(TransactionMode.SupressTransaction);
            try
            {
                foreach (long id in autoRefreshObjectIds)
                    BeforeDeleted_CheckQueryNavigator(e, (Alrato.Data.Entities.QueryNavigator)(object)e.Session[id]);
            
                foreach (QueryNavigator qn in autoRefreshObjects)
                    if (e.Session == qn.Query.Session)
                        BeforeDeleted_CheckQueryNavigator(e, qn);
                
                tc.Commit();
            }
            catch
            {
                tc.Rollback();
                throw;
            }
        }

        /// <summary>
        /// Applies only when the deleted object's type is the navigator's query type or derives
        /// from it, and never to the navigator's own entity. Example: IDs [10, 20, 30] with 20
        /// selected at index 1; deleting 10 gives [20, 30] with index 0, so 20 stays selected.
        /// Deleting the selected last item 30 gives [10, 20] with index 1, so 20 becomes selected.
        /// </summary>
        private static void BeforeDeleted_CheckQueryNavigator(CancelableAutoChangeEventArgs e, IQueryNavigator qn)
        {
            if (qn != null && qn.HasResult)
            {
                bool change = false;
                int i = qn.SelectedObjectIndex;
                List<long> q = new List<long>(qn.QueryResult.GetIDs());
                if (e.DataObjectType == qn.Query.ObjectType ||
                    e.DataObjectType.IsDescendantOf(qn.Query.ObjectType))
                {
                    if (qn is Entities.QueryNavigator == false ||
                        e.DataObjectID != ((Entities.QueryNavigator) qn).ID)
                    {
                        if (e.ChangeType == ChangeType.Delete &&
                            q.Contains(e.DataObjectID)
                            )
                        {
                            // When the selected object is the last one and is being deleted, the
                            // selection moves back one so it stays inside the shortened list. Deleting
                            // an object before the selection also moves it back one.
                            if (i > -1 && (q.IndexOf(e.DataObjectID) < i || (e.DataObjectID == q[i] && i >= q.Count - 1)))
                                i--;
                            q.Remove(e.DataObjectID);
                            change = true;
                        }
                    }
                }
                if (change)
                {
                    // Assigning the result first drops a selection that is no longer present. The
                    // adjusted index then reselects by position.
                    qn.QueryResult = e.Session.CreateQueryResult(q.ToArray());
                    qn.SelectedObjectIndex = i;
                }
            }
        }

        static void EventService_AfterChanges(BatchEventsArgs e)
        {
            // Batches created on a different thread are ignored.
            if (e.Thread != Thread.CurrentThread)
                return;

            TransactionController tc = e.Session.CreateTransactionController(TransactionMode.SupressTransaction);
            try
            {
                foreach (long id in autoRefreshObjectIds)
                    AfterChanges_CheckQueryNavigator(e, (Alrato.Data.Entities.QueryNavigator)(object)e.Session[id]);
            
                foreach (QueryNavigator qn in autoRefreshObjects)
                    if (e.Session == qn.Query.Session)
                        AfterChanges_CheckQueryNavigator(e, qn);
                
                tc.Commit();
            }
            catch
            {
                tc.Rollback();
                throw;
            }
        }

        /// <summary>
        /// Deletes remove the ID. Any other change adds the ID when Query.Validates accepts the
        /// object and removes it when it does not. Example: [1, 2] with object 3 now matching and
        /// object 2 no longer matching becomes [1, 3]. Added IDs are appended at the end instead of
        /// being placed by the sort order.
        /// </summary>
        private static void AfterChanges_CheckQueryNavigator(BatchEventsArgs e, IQueryNavigator qn)
        {
            if (qn != null && qn.HasResult)
            {
                bool change = false;
                List<long> q = new List<long>(qn.QueryResult.GetIDs());
                List<long> visited = new List<long>();
                foreach (ChangeEventArgs ae in e.Events)
                {
                    if (ae.DataObjectType == qn.Query.ObjectType ||
                        ae.DataObjectType.IsDescendantOf(qn.Query.ObjectType)
                        )
                    {
                        // Only the first matching event for each ID in the batch is acted on, and
                        // later events for that ID are skipped.
                        if (visited.Contains(ae.DataObjectID))
                            continue;
                        // The navigator entity's own changes never alter its own result.
                        if (qn is Entities.QueryNavigator && ae.DataObjectID == ((Entities.QueryNavigator) qn).ID)
                            continue;
                        visited.Add(ae.DataObjectID);
                        if (ae.ChangeType == ChangeType.Delete)
                        {
                            if (q.Contains(ae.DataObjectID))
                            {
                                q.Remove(ae.DataObjectID);
                                change = true;
                            }
                            continue;
                        }

                        bool validates = qn.Query.Validates(ae.DataObject);
                        bool contains = q.Contains(ae.DataObjectID);
                        if (validates && !contains)
                        {
                            q.Add(ae.DataObjectID);
                            change = true;
                        }
                        else if (!validates)
                        {
                            if (contains)
                            {
                                q.Remove(ae.DataObjectID);
                                change = true;
                            }
                        }
                    }
                }
                // The selection is not adjusted here. The QueryResult setter drops it if its
                // object was removed.
                if (change)
                    qn.QueryResult = e.Session.CreateQueryResult(q.ToArray());
            }
        }

        #endregion

        /// <summary>
        /// Makes list membership match the navigator's AutoRefresh value. Entity navigators are
        /// tracked by ID and others by reference, and repeated calls add no duplicates.
        /// </summary>
        internal static void UpdateAutoRefreshObjectIds(IQueryNavigator navigator)
        {
            if (navigator is Alrato.Data.Entities.QueryNavigator)
            {
                Alrato.Data.Entities.QueryNavigator q = (Alrato.Data.Entities.QueryNavigator) navigator;
                if (!autoRefreshObjectIds.Contains(q.ID) && q.AutoRefresh)
                    autoRefreshObjectIds.Add(q.ID);
                else if (autoRefreshObjectIds.Contains(q.ID) && !q.AutoRefresh)
                    autoRefreshObjectIds.Remove(q.ID);
            }
            else if (navigator is QueryNavigator)
            {
                QueryNavigator q = (QueryNavigator) navigator;
                if (!autoRefreshObjects.Contains(q) && q.AutoRefresh)
                    autoRefreshObjects.Add(q);
                else if (autoRefreshObjects.Contains(q) && !q.AutoRefresh)
                    autoRefreshObjects.Remove(q);
            }
        }

        /// <summary>
        /// Appends ",{path} asc" or ",{path} desc" entries for one sort column and follows dotted
        /// paths through reference fields. Example: "Customer.Name" on a type whose Customer field
        /// holds a DataObject type recurses with baseProps "Customer." and restProps "Name", then
        /// appends ",{Customer.Name} asc". A property marked with OrderByFieldsAttribute expands to
        /// its listed fields. Entries already present in orderBy are skipped.
        /// </summary>
        internal static void AddSortColumn(ref string orderBy, SortedColumn col, string baseProps, string restProps, DataObjects.NET.ObjectModel.TypeCollection types, System.Type type)
        {
            DataObjects.NET.ObjectModel.Type objType = types[type];
            // A type unknown to the session's type collection adds nothing.
            if (objType == null)
                return;
            if (restProps == null)
                restProps = col.Name;

            string[] columnPath = restProps.Split('.');
            if (columnPath.Length == 1)
            {
                string columnName = baseProps + restProps;
                PropertyInfo pi = type.GetProperty(restProps);
                // A name that is neither a property of the type nor a stored field adds nothing.
                if (pi != null)
                {
                    OrderByFieldsAttribute[] attr;
                    if ((attr = (OrderByFieldsAttribute[]) pi.GetCustomAttributes(typeof(OrderByFieldsAttribute), true)).Length > 0)
                    {
                        foreach (string orderByColumnName in attr[0].Fields)
                        {
                            if (!orderBy.Contains("{" + baseProps + orderByColumnName + "}"))
                                orderBy +=
                                    ",{" + baseProps + orderByColumnName + "} " +
                                    (col.Direction == SortDirection.Descending ? "desc" : "asc");
                        }
                    }
                    else if (objType.Fields[restProps] != null)
                        if (!orderBy.Contains("{" + columnName + "}"))
                            orderBy += ",{" + columnName + "} " + (col.Direction == SortDirection.Descending ? "desc" : "asc");
                }
            }
            else if (columnPath.Length >= 2)
            {
                DataObjects.NET.ObjectModel.Field field;
                if ((field = objType.Fields[columnPath[0]]) != null)
                {
                    // Only fields whose type is DataObject or derives from it are followed. Any
                    // other field ends the path without adding an entry.
                    if (field.SourceType == typeof(DataObject) || field.SourceType.IsSubclassOf(typeof(DataObject)))
                        AddSortColumn(ref orderBy, col, baseProps + columnPath[0] + ".", String.Join(".", columnPath, 1, columnPath.Length - 1), types, field.SourceType);
                }
            }
        }
    }
}
