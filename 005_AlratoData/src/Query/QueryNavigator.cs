/*
 * Wraps a query with paging, sorting, grouping, selection and optional auto-refresh, and exposes
 * the current page of results. Most members call RunQuery(false), which executes the query only
 * when AutoRunQuery or AutoRunQueryOnce is set and the result is missing or dirty. RunQuery(true)
 * executes unless a run is already under way. A run builds OrderBy from the group-by column and
 * the sorted columns, assigns the result through the QueryResult setter, and returns to the first
 * page. The setter resets the cached page data and raises QueryResultChanged through the session's
 * EventService, under names unique to this instance.
 */
using System;
using System.Collections.Generic;
using Alrato.Data.Entities;
using System.Threading;
using DataObjects.NET.ObjectModel;
using DataObjects.NET;
using Alrato.Data.Services;
using System.Reflection;
using System.ComponentModel;
using Alrato.Data.Utility;
using DataObjects.NET.Aspects;
using System.Windows.Forms;
using Alrato.Common.Utility;
using DataObject = DataObjects.NET.DataObject;

namespace Alrato.Data.Query
{
    public class QueryNavigator: IQueryNavigator, IDisposable
    {
        #region Fields

        readonly IQuery query;
        bool autoRefresh;
        bool autoRunQuery;
        /// <summary>
        /// Either of these two flags lets RunQuery(false) execute. The once flag is cleared at the
        /// start of every run.
        /// </summary>
        bool autoRunQueryOnce;
        int currentPageIndex;
        bool eventsRegistered;
        string groupBy;
        bool isDirty;
        /// <summary>
        /// Blocks re-entry into RunQuery while a run is in progress. Nested calls only report
        /// whether a result exists.
        /// </summary>
        bool isRunningQuery;
        /// <summary>
        /// Cached page count. A value of -1 means PageCount must compute it again.
        /// </summary>
        int pageCount;
        int pageSize;
        bool pagingEnabled;
        QueryResult queryResult;
        DataObject selectedObject;

        readonly List<SortedColumn> sortedColumns = new List<SortedColumn>();

        /// <summary>
        /// Maps a page number to the result index where the next page begins when grouping. The
        /// result walk in GetStartIndexForPageOnGrouping fills it.
        /// </summary>
        readonly Dictionary<int, int> startIndexForPageOnGrouping_Cache = new Dictionary<int, int>();
        readonly List<string> visibleColumns = new List<string>();

        #endregion

        #region Constructors
        public QueryNavigator(Session session, System.Type objectType)
            : this(new Query(session, objectType))
        {
        }

        public QueryNavigator(IQuery query)
            : this(query, false)
        {
        }

        /// <summary>
        /// With useAsTemplate the navigator holds a new Query built from the given one, not the
        /// given instance.
        /// </summary>
        public QueryNavigator(IQuery query, bool useAsTemplate)
        {
            if (query == null)
                throw new ArgumentNullException("query");
            if (useAsTemplate)
                this.query = new Query(query);
            else
                this.query = query;
            // Hooks QueryChanged so that condition changes mark the navigator dirty, and syncs its
            // auto-refresh registration.
            RegisterEvents();
        }

        public QueryNavigator(IQueryNavigator template)
            : this(template, template.Query)
        {
        }

        /// <summary>
        /// Copies the template's sorting, grouping, visible columns and paging settings. If the
        /// template has a result, its IDs are loaded into a result in this query's session, and the
        /// page and selection are restored. AutoRunQuery is copied last. Until then RunQuery(false)
        /// cannot execute, so the selection is checked against the copied IDs even though
        /// SortByColumns has just marked the navigator dirty.
        /// </summary>
        public QueryNavigator(IQueryNavigator template, IQuery query)
            : this(query)
        {
            SortByColumns(template.SortedColumns);
            groupBy = template.GroupBy;
            visibleColumns.Clear();
            foreach (string item in template.VisibleColumns)
                visibleColumns.Add(item);
            pagingEnabled = template.PagingEnabled;
            pageSize = template.PageSize;
            if (template.HasResult)
            {
                QueryResult = new QueryResult(query.Session, template.QueryResult.GetIDs());
                CurrentPageIndex = template.CurrentPageIndex;
                SelectedObject = template.SelectedObject;
            }
            autoRunQuery = template.AutoRunQuery;
        }

        #endregion

        #region EventService, Dispose()

        /// <summary>
        /// Fetched from the query's session on every access.
        /// </summary>
        EventService EventService
        {
            get { return query.Session.GetService<EventService>(); }
        }

        /// <summary>
        /// Turning autoRefresh off before the update makes the manager drop this navigator from its
        /// static auto-refresh list.
        /// </summary>
        public void Dispose()
        {
            autoRefresh = false;
            QueryNavigatorManager.UpdateAutoRefreshObjectIds(this);
        }

        #endregion

        #region IQueryNavigator Members

        public IQuery Query
        {
            get { return query; }
        }

        public string Name { get; set; }

        #region Paging

        public bool PagingEnabled
        {
            get { return pagingEnabled; }
            set
            {
                // Changing the paging mode invalidates the cached page count and returns to page
                // 0, which raises CurrentPageIndexChanged.
                pagingEnabled = value;
                pageCount = -1;
                CurrentPageIndex = 0;
            }
        }

        public int PageSize
        {
            get { return pageSize; }
            set
            {
                pageSize = value;
                // Grouped page starts depend on PageSize, so that cache is dropped along with the
                // page count.
                startIndexForPageOnGrouping_Cache.Clear();
                pageCount = -1;
                CurrentPageIndex = 0;
            }
        }

        public int CurrentPageIndex
        {
            get { return currentPageIndex; }
            // The value is not range-checked. Every assignment raises CurrentPageIndexChanged,
            // even when the value is unchanged.
            set
            {
                currentPageIndex = value;
                EventService.RaiseEvent(GetEventName("CurrentPageIndexChanged"), this, new QueryNavigatorEventArgs());
            }
        }

        #endregion

        #region Dirty handling ( IsDirty, AutoRunQueryOnce, AutoRunQuery )

        /// <summary>
        /// Sort, group-by and query-condition changes set this flag, and a successful run clears
        /// it. A dirty query is re-executed by RunQuery(false) only when one of the auto-run flags
        /// is on.
        /// </summary>
        public bool IsDirty
        {
            get { return isDirty; }
            set { isDirty = value; }
        }
        public bool AutoRunQueryOnce
        {
            get { return autoRunQueryOnce; }
            set { autoRunQueryOnce = value; }
        }

        public bool AutoRunQuery
        {
            get { return autoRunQuery; }
            set { autoRunQuery = value; }
        }

        #endregion

        #region QueryResult

        public bool HasResult
        {
            get { return queryResult != null; }
        }

        public bool AutoRefresh
        {
            get { return autoRefresh; }
            // RegisterEvents makes the manager add or remove this navigator according to the new
            // value.
            set 
            {
                autoRefresh = value;
                RegisterEvents();
            }
        }
        
        public bool RunQuery()
        {
            // Executes regardless of the auto-run flags and the dirty state.
            return RunQuery(true);
        }

        #endregion

        public string GroupBy
        {
            get { return groupBy; }
            set
            {
                // The grouped page-start cache is cleared when the next result is assigned.
                groupBy = value;
                IsDirty = true;
                pageCount = -1;
            }
        }

        public bool HasGroupBy
        {
            get { return !String.IsNullOrEmpty(GroupBy); }
        }

        public IList<string> VisibleColumns
        {
            get { return visibleColumns; }
        }

        #region Sorting and groupping

        public IList<SortedColumn> SortedColumns
        {
            // Read-only view. Change the order through SortByColumns, which also marks the
            // navigator dirty.
            get { return sortedColumns.AsReadOnly(); }
        }

        /// <summary>
        /// Replaces the whole sort order. When the query runs, the group-by column is still sorted
        /// ahead of these columns.
        /// </summary>
        public void SortByColumns(IEnumerable<SortedColumn> columns)
        {
            sortedColumns.Clear();
            foreach (SortedColumn column in columns)
                sortedColumns.Add(column);
            IsDirty = true;
        }

        public void SortByColumns(params SortedColumn[] columns)
        {
            sortedColumns.Clear();
            foreach (SortedColumn column in columns)
                sortedColumns.Add(column);
            IsDirty = true;
        }

        #endregion
        
        #region Selected object handling (SelectedObject, SelectedObjectIndex, SelectedObjectChanged(1,2))

        /// <summary>
        /// Returns -1 when nothing is selected or no result is available. The index refers to the
        /// whole result, not the current page. The setter goes through the indexer, so an
        /// out-of-range index gives null and clears the selection.
        /// </summary>
        public int SelectedObjectIndex
        {
            get
            {
                if (selectedObject == null || !RunQuery(false))
                    return -1;
                return queryResult.IndexOf(selectedObject);
            }
            set { SelectedObject = this[value]; }
        }

        public DataObject SelectedObject
        {
            get { return selectedObject; }
            set
            {
                // An unchanged value is ignored. A non-null value is accepted only if the result
                // contains it, running the query first if auto-run applies. Otherwise the old
                // selection stays and no event is raised.
                if (SelectedObject != value)
                {
                    if (
                        value == null ||
                        ( RunQuery(false) && queryResult.Contains(value) )
                        )
                    {
                        selectedObject = value;
                        EventService.RaiseEvent(GetEventName("SelectedObjectChanged"), this, new QueryNavigatorEventArgs());
                    }
                }
            }
        }
        #endregion

        #region Accessing queryResult (PageCount, Count, GetCurrentPage(AsQueryResult), ...)

        /// <summary>
        /// Returns -1 without a result and 1 without paging. Otherwise it returns ceil(Count /
        /// PageSize), so 25 items at size 10 give 3. When grouping, that figure only bounds the
        /// group walk, and the walk's own page count replaces it. The value is cached until paging,
        /// grouping or the result changes.
        /// </summary>
        public virtual int PageCount
        {
            get
            {
                if (pageCount >= 0)
                    return pageCount;

                int retValue;

                if (!RunQuery(false))
                    retValue = -1;
                else if (!PagingEnabled)
                    retValue = 1;
                else
                {
                    // With paging on and PageSize 0, this decimal division throws
                    // DivideByZeroException.
                    retValue = (int)Math.Ceiling(queryResult.Count / (decimal)PageSize);
                    if (HasGroupBy)
                        GetStartIndexForPageOnGrouping(retValue, out retValue);
                }

                pageCount = retValue;
                return retValue;
            }
        }

        public virtual int Count
        {
            get
            {
                // Returns -1, not 0, when no result is available.
                if (!RunQuery(false))
                    return -1;
                return queryResult.Count;
            }
        }

        /// <summary>
        /// Events come in this order: SelectedObjectChanged (only if something was selected),
        /// CurrentPageIndexChanged, then QueryResultChanged. HasResult stays false until the next
        /// run.
        /// </summary>
        public virtual void ClearResults()
        {
            SelectedObject = null;
            CurrentPageIndex = 0;
            QueryResult = null;
        }

        public virtual IList<DataObject> GetCurrentPage()
        {
            List<DataObject> retValue = new List<DataObject>();
            if (RunQuery(false))
            {
                // Both bounds are inclusive; with an empty result both are -1, so the loop starts
                // at 0 and does not run.
                for (int i = Math.Max(0, FirstVisibleIndex); i <= LastVisibleIndex; i++)
                    retValue.Add(queryResult[i]);
            }

            return retValue.AsReadOnly();
        }

        /// <summary>
        /// Builds a new result from the IDs of the visible range; for example, indexes 20 to 29
        /// give GetIDs(20, 10). An empty or missing result gives an empty result.
        /// </summary>
        public virtual QueryResult GetCurrentPageAsQueryResult()
        {
            QueryResult retValue = query.Session.CreateQueryResult();

            if (RunQuery(false))
            {
                int firstIndex = FirstVisibleIndex;
                int lastIndex = LastVisibleIndex;
                if (firstIndex >= 0 && lastIndex >= firstIndex)
                    retValue.SetIDs(queryResult.GetIDs(firstIndex, lastIndex - firstIndex + 1));
            }

            return retValue;
        }

        public virtual int NextPage()
        {
            // Stays on the last page rather than moving past it. Returns the page index in effect
            // afterwards.
            if (CurrentPageIndex < PageCount - 1)
                return ++CurrentPageIndex;
            else
                return CurrentPageIndex;
        }

        public virtual int PreviousPage()
        {
            if (CurrentPageIndex > 0)
                return --CurrentPageIndex;
            else
                return CurrentPageIndex;
        }

        public virtual int FirstPage()
        {
            return CurrentPageIndex = 0;
        }

        public virtual int LastPage()
        {
            return CurrentPageIndex = PageCount - 1;
        }

        #endregion

        /// <summary>
        /// Steps back a page at a time while the object lies before the visible range, then forward
        /// while it lies after it. Returns whether the object ended up visible. An object that is
        /// not in the result returns false without any paging.
        /// </summary>
        public virtual bool EnsureObjectVisible(DataObject obj)
        {
            if (RunQuery(false))
            {
                int objIndex = queryResult.IndexOf(obj);
                if (objIndex >= 0)
                {
                    int previousPage;
                    int currentIndex = -1;
                    // The loop stops once a step back leaves FirstVisibleIndex unchanged, which
                    // happens at the first page.
                    while (objIndex < FirstVisibleIndex && currentIndex != FirstVisibleIndex)
                    {
                        currentIndex = FirstVisibleIndex;
                        CurrentPageIndex = CurrentPageIndex - 1;
                    }
                    currentIndex = -1;
                    while (objIndex > LastVisibleIndex && currentIndex != LastVisibleIndex)
                    {
                        CurrentPageIndex = (previousPage = CurrentPageIndex) + 1;
                        currentIndex = previousPage;
                    }
                    if (objIndex >= FirstVisibleIndex && objIndex <= LastVisibleIndex)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Without paging it returns 0, or -1 for an empty or missing result. With paging it
        /// returns page × PageSize, so page 2 at size 10 starts at 20. When grouping, it returns
        /// the start found by the group walk.
        /// </summary>
        public virtual int FirstVisibleIndex
        {
            get
            {
                if (!PagingEnabled)
                {
                    if (Count > 0)
                        return 0;
                    else
                        return -1;
                }
                else
                {
                    if (!HasGroupBy)
                        return CurrentPageIndex * PageSize;
                    else
                        return GetStartIndexForPageOnGrouping(CurrentPageIndex);
                }
            }
        }

        /// <summary>
        /// Without grouping, the page end is capped at the last item: page 2 of 25 items at size 10
        /// gives min(29, 24) = 24. With grouping, it is one before the next page's start. The
        /// exception is when the walk returns the last index, which then counts as part of this
        /// page.
        /// </summary>
        public virtual int LastVisibleIndex
        {
            get
            {
                int count = Count;
                int retValue;

                if (!PagingEnabled)
                {
                    if (count < 0)
                        return -1;
                    else
                        return count - 1;
                }
                else if (!HasGroupBy)
                {
                    retValue = FirstVisibleIndex + PageSize - 1;
                    if (retValue < count)
                        return retValue;
                    else
                        return count - 1;
                }
                else
                {
                    retValue = GetStartIndexForPageOnGrouping(CurrentPageIndex + 1);
                    if (retValue + 1 == count)
                        return retValue;
                    else
                        return retValue - 1;
                }
            }
        }

        #region Navigating within the current query results

        /// <summary>
        /// Runs the selection change under a SupressTransaction controller and returns the
        /// selection that results. On an exception the controller is rolled back with that
        /// exception and the exception is rethrown.
        /// </summary>
        DataObject Navigate(ThreadStart action)
        {
            TransactionController tc = query.Session.CreateTransactionController(
                TransactionMode.SupressTransaction);
            try
            {
                action.Invoke();
                DataObject retValue = SelectedObject;
                tc.Commit();
                return retValue;
            }
            catch(Exception ex)
            {
                tc.Rollback(ex);
                throw;
            }
        }

        /// <summary>
        /// First and last go to the edges of the current page. Previous and next step by one across
        /// the whole result.
        /// </summary>
        public virtual DataObject SelectFirstObject()
        {
            return Navigate(
                delegate
                    {
                        SelectedObjectIndex = FirstVisibleIndex;
                    }
                );
        }

        public virtual DataObject SelectPreviousObject()
        {
            return Navigate(
                delegate
                    {
                        // From index 0 this asks for -1, which the indexer maps to null, so the
                        // selection is cleared.
                        SelectedObjectIndex--;
                    }
                );
        }

        public virtual DataObject SelectNextObject()
        {
            return Navigate(
                delegate
                    {
                        // With nothing selected this moves from -1 to index 0. From the last item
                        // it asks for Count, which clears the selection.
                        SelectedObjectIndex++;
                    }
                );
        }

        public virtual DataObject SelectLastObject()
        {
            return Navigate(
                delegate
                    {
                        SelectedObjectIndex = LastVisibleIndex;
                    }
                );
        }

        public virtual DataObject this[int index]
        {
            get
            {
                // Returns null for an out-of-range index or when no result is available.
                if (
                    ! RunQuery(false) ||
                    queryResult.Count <= index ||
                    index < 0
                ) return null;

                return queryResult[index];
            }
        }

        #endregion

        public QueryResult QueryResult
        {
            get
            {
                // Reading may execute the query first when auto-run applies.
                RunQuery(false);
                return queryResult;
            }
            set
            {
                // A result from another session is rebuilt in this query's session from its IDs.
                if (value != null && value.Session != query.Session)
                    value = new QueryResult(query.Session, value.GetIDs());
             
                queryResult = value;

                // A new result invalidates the grouped page starts and the page count. A selection
                // that the new result does not contain is then dropped.
                startIndexForPageOnGrouping_Cache.Clear();
                pageCount = -1;

                if (SelectedObject != null &&  
                    (queryResult == null || !queryResult.Contains(selectedObject)) )
                    SelectedObject = null;

                EventService.RaiseEvent(GetEventName("QueryResultChanged"), this, new QueryNavigatorEventArgs());
            }
        }

        #region Events

        public event EventHandler<QueryNavigatorEventArgs> SelectedObjectChanged
        {
            // Handlers live in the session's EventService under this instance's event names, not
            // in delegate fields. The AfterCommit variants below register on the same names with
            // the final flag set to true.
            add { EventService.RegisterEventListener(GetEventName("SelectedObjectChanged"), value, false); }
            remove { EventService.UnregisterEventListener(GetEventName("SelectedObjectChanged"), value, false); }
        }

        public event EventHandler<QueryNavigatorEventArgs> CurrentPageIndexChanged
        {
            add { EventService.RegisterEventListener(GetEventName("CurrentPageIndexChanged"), value, false); }
            remove { EventService.UnregisterEventListener(GetEventName("CurrentPageIndexChanged"), value, false); }
        }

        public event EventHandler<QueryNavigatorEventArgs> QueryResultChanged
        {
            add { EventService.RegisterEventListener(GetEventName("QueryResultChanged"), value, false); }
            remove { EventService.UnregisterEventListener(GetEventName("QueryResultChanged"), value, false); }
        }

        public event EventHandler<QueryNavigatorEventArgs> SelectedObjectChangedAfterCommit
        {
            add { EventService.RegisterEventListener(GetEventName("SelectedObjectChanged"), value, true); }
            remove { EventService.UnregisterEventListener(GetEventName("SelectedObjectChanged"), value, true); }
        }

        public event EventHandler<QueryNavigatorEventArgs> CurrentPageIndexChangedAfterCommit
        {
            add { EventService.RegisterEventListener(GetEventName("CurrentPageIndexChanged"), value, true); }
            remove { EventService.UnregisterEventListener(GetEventName("CurrentPageIndexChanged"), value, true); }
        }

        public event EventHandler<QueryNavigatorEventArgs> QueryResultChangedAfterCommit
        {
            add { EventService.RegisterEventListener(GetEventName("QueryResultChanged"), value, true); }
            remove { EventService.UnregisterEventListener(GetEventName("QueryResultChanged"), value, true); }
        }

        #endregion

        #endregion

        #region Private

        /// <summary>
        /// May be called repeatedly. The manager update follows the current AutoRefresh value each
        /// time, and eventsRegistered keeps QueryChanged subscribed only once.
        /// </summary>
        void RegisterEvents()
        {
            QueryNavigatorManager.UpdateAutoRefreshObjectIds(this);
            if (!eventsRegistered)
            {
                Query.QueryChanged += Query_QueryChanged;
                eventsRegistered = true;
            }
        }

        private void Query_QueryChanged(object sender, QueryChangedArgs e)
        {
            IsDirty = true;
        }

        protected bool RunQuery(bool force)
        {
            if (!isRunningQuery)
            {
                if (force || ((autoRunQuery || autoRunQueryOnce) && (isDirty || queryResult == null)))
                {
                    isRunningQuery = true;
                    try
                    {
                        AutoRunQueryOnce = false;
                        string orderBy = "";
                        // The group-by column goes first and ascending, so rows of one group are
                        // contiguous. The grouped page walk counts value changes and depends on
                        // that.
                        if (!String.IsNullOrEmpty(groupBy))
                            QueryNavigatorManager.AddSortColumn(ref orderBy, new SortedColumn(groupBy, SortDirection.Ascending), null, null, Query.Session.Types, query.ObjectType.SourceType);

                        foreach (SortedColumn sortedColumn in sortedColumns)
                            QueryNavigatorManager.AddSortColumn(ref orderBy, sortedColumn, null, null, Query.Session.Types, query.ObjectType.SourceType);

                        // Each AddSortColumn entry begins with a comma, so the first one is cut
                        // off: ",{Name} asc,{Date} desc" becomes "{Name} asc,{Date} desc".
                        if (!String.IsNullOrEmpty(orderBy))
                            orderBy = orderBy.Substring(1);
                        Query.OrderBy = orderBy;
                        
                        // Assigning the result resets caches and drops a stale selection. IsDirty
                        // is cleared only if Execute returned, and the finally block releases the
                        // re-entry guard either way.
                        QueryResult = query.Execute();

                        FirstPage();
                        IsDirty = false;
                    }
                    finally
                    {
                        isRunningQuery = false;
                    }
                }
            }
            // Reports whether a result exists, whether or not this call ran the query.
            return queryResult != null;
        }

        string GetEventName(string name)
        {
            // Joins the runtime type name, GetHashCode and the event name, for example
            // "MyNav_12345_SelectedObjectChanged". This gives each instance its own event names in
            // the shared EventService.
            return GetType().FullName + "_" + GetHashCode() + "_" + name;
        }

        int GetStartIndexForPageOnGrouping(int requestedPage)
        {
            int pageCount;
            return GetStartIndexForPageOnGrouping(requestedPage, out pageCount);
        }
        
        /// <summary>
        /// Walks the result from index 0 and reads the GroupBy property of each object, counting a
        /// new group whenever the value changes. The first item of every PageSize+1-th group starts
        /// a new page, and that start is cached under the previous page number. Example: PageSize 2
        /// and values A,A,B,C,C,D put the start of page 1 at index 3, and the walk ends at index 5
        /// with two pages. If GroupBy names no property, every value reads as null.
        /// </summary>
        int GetStartIndexForPageOnGrouping(int requestedPage, out int pageCount)
        {
            pageCount = 0;
            int lastIndex = Count - 1;
            // A result of zero or one item returns -1 or 0 at once, with pageCount left at 0.
            if (lastIndex <= 0)
                return lastIndex;
            int idx = 0;
            int countOnPage = -1;
            object lastValue = null;
            bool first = true;
            PropertyInfo property = Query.ObjectType.SourceType.GetProperty(GroupBy);
            while (pageCount < requestedPage)
            {
                if (!first)
                    idx++;
                if (startIndexForPageOnGrouping_Cache.ContainsKey(pageCount))
                {
                    idx = startIndexForPageOnGrouping_Cache[pageCount];
                    // A cached start below the last index counts as a finished page. Because first
                    // is still true, the next round reads this same index as the first group of
                    // the new page.
                    if (idx < lastIndex)
                        pageCount++;
                }
                else
                {
                    object value = property == null ? null : property.GetValue(this[idx], null);
                    if (first || !Object.Equals(lastValue, value))
                    {
                        first = false;
                        lastValue = value;
                        countOnPage++;
                        if (countOnPage == PageSize)
                        {
                            startIndexForPageOnGrouping_Cache.Add(pageCount, idx);
                            countOnPage = 0;
                            if (idx < lastIndex)
                                pageCount++;
                        }
                    }
                }
                // Reaching the last index ends the walk. The increment after the loop counts the
                // page in progress.
                if (idx >= lastIndex)
                    break;
            }
            pageCount++;

            return idx;
        }
        #endregion
    }
}
