/*
 * Provides a persistent, abstract DataObject that runs a stored query and keeps its result as an
 * ID array, with sorting, visible columns, paging, grouping and a selected object layered on top.
 * Most reads go through RunQuery(false), which re-executes only when AutoRunQuery or
 * AutoRunQueryOnce is set and the navigator is dirty or has no result. QueryResult rebuilds a
 * session QueryResult from the stored IDs, and the paging members index into it. With GroupBy set,
 * page boundaries come from a walk over group changes, cached per page. Read-only persistent
 * fields are written only through SetProtectedProperty, and changes are announced through
 * EventService under per-instance event names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DataObjects.NET;
using DataObjects.NET.Attributes;
using DataObjects.NET.ObjectModel;
using Alrato.Data.Query;
using Alrato.Data.Services;
using DataObjects.NET.Helpers;
using DataObjects.NET.Security;
using DataObjects.NET.Security.Permissions;
using System.Reflection;
using System.ComponentModel;

namespace Alrato.Data.Entities
{
    /// <summary>
    /// Entity that handles te global functionality.
    /// It uses the stored <see cref="Query"/> entity to be able
    /// to restore the <see cref="Query"/>
    /// </summary>
    [NotVersionized()]
    public abstract class QueryNavigator : DataObject, IQueryNavigator, IValueTypeCollectionEvents
    {
        #region Read-only fields
        public abstract int RefCount { get; }
        public abstract DateTime Created { get; }

        [DbName("Query")]
        protected abstract Query query { get; }
        [DbName("QueryNP")]
        protected abstract object queryNP { get; }

        [DbName("QueryResult"), Nullable]
        protected abstract long[] queryResultIDs { get; set; }
        [DbName("VisibleColumns"), ItemType(typeof(StringStruct))]
        protected abstract ValueTypeCollection visibleColumns { get; }
        [DbName("SortedColumns"), ItemType(typeof(SortedColumn))]
        protected abstract ValueTypeCollection sortedColumns { get; }
        #endregion

        #region Settable fields

        [Length(50), Nullable(true), Indexed, Validator(typeof(DisallowLongerThan), 50)]
        public abstract String Name { get; set; }
        public abstract bool IsDirty { get; set; }
        public abstract bool AutoRunQuery { get; set; }
        public abstract bool AutoRunQueryOnce { get; set; }
        public abstract bool AutoRefresh { get; set; }
        public abstract bool PagingEnabled { get; set; }
        public abstract int PageSize { get; set; }
        public abstract int CurrentPageIndex { get; set; }
        /// <summary>
        /// Index of a selected object being removed, captured in OnSetProperty and consumed in
        /// OnPropertyChanged to reselect a neighbour; -1 means nothing is pending.
        /// </summary>
        private int deletedObjectIndex = -1;
        [AutoFixup(AutoFixupAction.Default)]
        public abstract DataObject SelectedObject { get; set; }
        [Length(255), Nullable]
        public abstract string GroupBy { get; set; }
        #endregion

        [Transactional(TransactionMode.Disabled), NotPersistent()]
        public EventService EventService
        {
            // Resolved from the session on every access rather than stored with the entity.
            get { return Session.GetService<EventService>(); }
        }

        [NotPersistent()]
        public virtual long SelectedObjectID
        {
            // Returns 0 when nothing is selected; the setter looks the object up by ID in the
            // session.
            get
            {
                DataObject o = SelectedObject;
                return o == null ? 0 : o.ID;
            }
            set
            {
                SelectedObject = Session[value];
            }
        }

        [Nullable(), DbName("GroupingCache")]
        protected virtual Dictionary<int, int> startIndexForPageOnGrouping_Cache
        {
            // Lazily creates an empty dictionary and stores it through SetProtectedProperty, so
            // later reads get the same instance instead of a new one each time. Key k holds the
            // start index of grouped page k + 1.
            get
            {
                Dictionary<int, int> value 
                    = (Dictionary<int,int>)GetProperty("startIndexForPageOnGrouping_Cache");
                if(value == null)
                {
                    SetProtectedProperty("startIndexForPageOnGrouping_Cache", value = new Dictionary<int, int>());
                }
                return value;
            }
        }

        #region Get/set methods

        private StringStructCollection VisibleColumnsCache = null;

        /// <summary>
        /// Visible columns
        /// </summary>
        [NotPersistent()]
        public virtual StringStructCollection VisibleColumns
        {
            get
            {
                // Wraps the persistent collection once per in-memory instance and reuses the
                // wrapper afterwards.
                return VisibleColumnsCache ?? (VisibleColumnsCache = new StringStructCollection(visibleColumns));
            }
        }

        private SortedColumnCollection SortedColumnsCache = null;

        [NotPersistent()]
        public virtual SortedColumnCollection SortedColumns
        {
            get
            {
                return SortedColumnsCache ?? (SortedColumnsCache = new SortedColumnCollection(sortedColumns));
            }
        }

        [Obsolete("Use QueryNavigatorManager.AllowAutoRefresh instead")]
        public static bool AllowAutoRefresh
        {
            get { return QueryNavigatorManager.AllowAutoRefresh; }
            set { QueryNavigatorManager.AllowAutoRefresh = value; }
        }

        #region IQuery Members

        [NotPersistent()]
        public virtual IQuery Query
        {
            get
            {
                // Prefers the persistent Query reference and falls back to queryNP, which OnCreate
                // fills when the given IQuery is not a Query entity.
                IQuery query = this.query;

                if (query == null)
                {
                    query = (IQuery) this.queryNP;
                }
                return query;
            }
        }

        public virtual bool RunQuery()
        {
          return RunQuery(true);
        }

        [NotPersistent()]
        public virtual bool HasResult
        {
            // Reads the stored result only and never runs the query.
            get { return QueryResult != null; }
        }

        private bool eventsRegistered = false;

        #endregion

        #endregion

        #region Events

        /// <summary>
        /// Used to add handlers for <see cref="SelectedObjectChanged"/> event.
        /// /// </summary>
        public event EventHandler<QueryNavigatorEventArgs> SelectedObjectChanged
        {
            add
            {
                // GetEventName makes the name unique per type and object ID, so handlers on one
                // navigator do not receive another navigator's events.
                EventService.RegisterEventListener(GetEventName("SelectedObjectChanged"), value, false);
            }
            remove
            {
                EventService.UnregisterEventListener(GetEventName("SelectedObjectChanged"), value, false);
            }
        }

        /// <summary>
        /// Used to add handlers for <see cref="CurrentPageIndexChanged"/> event.
        /// </summary>
        public event EventHandler<QueryNavigatorEventArgs> CurrentPageIndexChanged
        {
            add
            {
                EventService.RegisterEventListener(GetEventName("CurrentPageIndexChanged"), value, false);
            }
            remove
            {
                EventService.UnregisterEventListener(GetEventName("CurrentPageIndexChanged"), value, false);
            }
        }

        /// <summary>
        /// Used to add handlers for <see cref="QueryResultChanged"/> event.
        /// </summary>
        public event EventHandler<QueryNavigatorEventArgs> QueryResultChanged
        {
            add
            {
                EventService.RegisterEventListener(GetEventName("QueryResultChanged"), value, false);
            }
            remove
            {
                EventService.UnregisterEventListener(GetEventName("QueryResultChanged"), value, false);
            }
        }

        /// <summary>
        /// Used to add handlers for <see cref="SelectedObjectChangedAfterCommit"/> event.
        /// /// </summary>
        public event EventHandler<QueryNavigatorEventArgs> SelectedObjectChangedAfterCommit
        {
            add
            {
                // Uses the same event name as SelectedObjectChanged; the final true argument is
                // the only difference from the immediate variant.
                EventService.RegisterEventListener(GetEventName("SelectedObjectChanged"), value, true);
            }
            remove
            {
                EventService.UnregisterEventListener(GetEventName("SelectedObjectChanged"), value, true);
            }
        }

        /// <summary>
        /// Used to add handlers for <see cref="CurrentPageIndexChangedAfterCommit"/> event.
        /// </summary>
        public event EventHandler<QueryNavigatorEventArgs> CurrentPageIndexChangedAfterCommit
        {
            add
            {
                EventService.RegisterEventListener(GetEventName("CurrentPageIndexChanged"), value, true);
            }
            remove
            {
                EventService.UnregisterEventListener(GetEventName("CurrentPageIndexChanged"), value, true);
            }
        }

        /// <summary>
        /// Used to add handlers for <see cref="QueryResultChangedAfterCommit"/> event.
        /// </summary>
        public event EventHandler<QueryNavigatorEventArgs> QueryResultChangedAfterCommit
        {
            add
            {
                EventService.RegisterEventListener(GetEventName("QueryResultChanged"), value, true);
            }
            remove
            {
                EventService.UnregisterEventListener(GetEventName("QueryResultChanged"), value, true);
            }
        }

        #endregion

        #region Non-persistent properties & methods

        #region Selected object

        [NotPersistent()]
        public virtual int SelectedObjectIndex
        {
            get
            {
                // Returns -1 when nothing is selected or no result is available, or when IndexOf
                // does not find the object.
                if (SelectedObject == null || !RunQuery(false))
                    return -1;
                return QueryResult.IndexOf(SelectedObject);
            }
            // The indexer returns null for out-of-range values, so stepping past either end clears
            // the selection.
            set { SelectedObject = this[value]; }
        }

        #endregion

        #region Page handling

        [NotPersistent()]
        public virtual int FirstVisibleIndex
        {
            get
            {
                // Without paging the whole result is visible; an empty result (0) or a missing one
                // (Count -1) gives -1.
                if (!PagingEnabled)
                {
                    if (Count <= 0)
                    {
                        return -1;
                    }
                    else
                    {
                        return 0;
                    }
                }
                // Example: page 2 with PageSize 10 starts at index 20.
                if (!HasGroupBy)
                    return CurrentPageIndex * PageSize;
                return GetStartIndexForPageOnGrouping(CurrentPageIndex);
            }
        }

        [NotPersistent()]
        public virtual int LastVisibleIndex
        {
            get
            {
                if (!PagingEnabled)
                {
                    return Count - 1;
                }
                if (!HasGroupBy)
                {
                    // Clamped to the last item: page 2, PageSize 10, Count 25 gives 29, reduced to
                    // 24.
                    int lastVisibleIndex = FirstVisibleIndex + PageSize - 1;
                    if (lastVisibleIndex < Count)
                        return lastVisibleIndex;
                    return (Count - 1);
                }
                // A grouped page ends just before the next page's start. When the walk for the
                // next page stops at the final item (index + 1 == Count), the page runs to the end
                // instead.
                int index = GetStartIndexForPageOnGrouping(CurrentPageIndex + 1);
                return (index + 1 == Count) ? index : (index - 1);
            }
        }

        #endregion

        #region Query handling

        [NotPersistent()]
        public virtual QueryResult QueryResult
        {
            get
            {
                // The cache is rebuilt from the stored IDs when there is none yet or the object's
                // VersionID has changed since it was built; otherwise the cached result is
                // returned.
                queryResultCache = ((queryResultCache == null || queryResultCacheVersion != VersionID) && queryResultIDs != null)
                    ? Session.CreateQueryResult(queryResultIDs==null ? new long[0] : queryResultIDs)
                    : queryResultCache;
                queryResultCacheVersion = VersionID;
                return queryResultCache;
            }
            set
            {
                // Setting null clears the stored IDs. The change to queryResultIDs also resets the
                // grouping cache and PageCount in OnPropertyChanged.
                queryResultIDs = (queryResultCache = value) == null ? null : value.GetIDs();
                queryResultCacheVersion = VersionID;
                EventService.RaiseEvent(GetEventName("QueryResultChanged"), this, new QueryNavigatorEventArgs());
            }
        }

        private DataObjects.NET.QueryResult queryResultCache;
        private int queryResultCacheVersion;

        [NotPersistent()]
        public virtual bool HasGroupBy
        {
            get { return !String.IsNullOrEmpty(GroupBy); }
        }

        #endregion

        #region IQueryNavigator Members

        IList<string> IQueryNavigator.VisibleColumns
        {
            get
            {
                // Returns a read-only snapshot of the column names; later changes to the navigator
                // do not affect it.
                List<string> result = new List<string>();
                foreach (StringStruct item in VisibleColumns)
                {
                    result.Add(item.Value);
                }
                return result.AsReadOnly();
            }
        }

        IList<SortedColumn> IQueryNavigator.SortedColumns
        {
            get
            {
                List<SortedColumn> result = new List<SortedColumn>();
                foreach (SortedColumn item in SortedColumns)
                {
                    result.Add(item);
                }
                return result.AsReadOnly();
            }
        }

        public virtual void SortByColumns(IEnumerable<SortedColumn> columns)
        {
            // This overload does not set IsDirty itself; it relies on OnValueTypeCollectionChanged
            // if the collection reports the change.
            SortedColumns.Clear();
            foreach (SortedColumn column in columns)
            {
                SortedColumns.Add(column);
            }
        }

        public virtual void SortByColumns(params SortedColumn[] columns)
        {
            SortedColumns.Clear();
            foreach (SortedColumn column in columns)
            {
                SortedColumns.Add(column);
            }
            // Unlike the IEnumerable overload, marks the navigator dirty explicitly so the next
            // auto-run re-sorts.
            IsDirty = true;
        }

        [Nullable]
        public virtual int PageCount
        {
            get
            {
                // The count is kept in a persistent property and reused until OnPropertyChanged
                // clears it after a change to PageSize, the result, PagingEnabled or GroupBy.
                object pageCount = GetProperty("PageCount");
                if(pageCount is int)
                {
                    return (int) pageCount;
                }
                int count;
                if (!this.RunQuery(false))
                {
                    count = -1;
                }
                else if (!this.PagingEnabled)
                {
                    count = 1;
                }
                else
                {
                    // Example: 25 items with PageSize 10 give 3 pages.
                    int pc = (int)Math.Ceiling((decimal)this.QueryResult.Count / (decimal)this.PageSize);
                    if(this.HasGroupBy)
                    {
                        // Grouped pages hold at least PageSize items, so this estimate is an upper
                        // bound. Walking that many pages reaches the end, and the out value
                        // replaces it with the grouped page count.
                        this.GetStartIndexForPageOnGrouping(pc, out pc);
                    }
                    count = pc;
                }
                // Also caches -1 when no result was available.
                SetProtectedProperty("PageCount", count);
                return count;
            }
        }

        /// <summary>
        /// Returns the number of items in the resylt.
        /// </summary>
        [NotPersistent()]
        public virtual int Count
        {
            get
            {
                if (!this.RunQuery(false))
                    return -1;
                return this.QueryResult.Count;
            }
        }

        public virtual void ClearResults()
        {
            SelectedObject = null;
            CurrentPageIndex = 0;
            QueryResult = null;
        }

        public virtual IList<DataObject> GetCurrentPage()
        {
            List<DataObject> retVal = new List<DataObject>();
            if (RunQuery(false))
            {
                // Math.Max guards against a FirstVisibleIndex of -1 for an empty result.
                for (int i = Math.Max(0, FirstVisibleIndex); i <= LastVisibleIndex; i++)
                {
                    retVal.Add(QueryResult[i]);
                }
            }
            return retVal.AsReadOnly();
        }

        public virtual DataObjects.NET.QueryResult GetCurrentPageAsQueryResult()
        {
            DataObjects.NET.QueryResult retVal = this.Session.CreateQueryResult();
            if (RunQuery(false))
            {
                int firstIndex = FirstVisibleIndex;
                int lastIndex = LastVisibleIndex;
                // Guards empty and missing results; for indexes 20 to 24 the call copies 5 IDs.
                if (firstIndex >= 0 && lastIndex >= firstIndex)
                {
                    retVal.SetIDs(this.QueryResult.GetIDs(firstIndex, lastIndex - firstIndex + 1));
                }
            }
            return retVal;
        }
        public virtual int NextPage()
        {
            // Stops at the last page; each change of CurrentPageIndex raises
            // CurrentPageIndexChanged through OnPropertyChanged.
            if (CurrentPageIndex < PageCount - 1)
                return CurrentPageIndex = CurrentPageIndex + 1;
            return CurrentPageIndex;
        }

        public virtual int PreviousPage()
        {
            if (CurrentPageIndex > 0)
                return CurrentPageIndex = CurrentPageIndex - 1;
            return CurrentPageIndex;
        }

        public virtual int FirstPage()
        {
            return CurrentPageIndex = 0;
        }

        public virtual int LastPage()
        {
            // Uses PageCount as is, so the value follows whatever PageCount returned.
            return CurrentPageIndex = PageCount - 1;
        }

        /// <summary>
        /// Returns true it on is now visible, false if it's not found
        /// </summary>
        public virtual bool EnsureObjectVisible(DataObject obj)
        {
            if (RunQuery(false))
            {
                int objIndex = QueryResult.IndexOf(obj);
                if (objIndex >= 0)
                {
                    // Pages move one at a time until the object falls inside the window. Each loop
                    // stops once the boundary no longer moves between steps, which happens at the
                    // first or last page, so it cannot loop forever.
                    int oldIndex = -1;
                    //while object index is less than first visible index and the previous one was
                    //not the same as the new one
                    while (objIndex < FirstVisibleIndex && oldIndex != FirstVisibleIndex)
                    {//back a page
                        oldIndex = FirstVisibleIndex;
                        CurrentPageIndex = CurrentPageIndex - 1;
                    }
                    oldIndex = -1;
                    //while object index is greater than last visible index and the previous one was
                    //not the same as the new one
                    while (objIndex > LastVisibleIndex && oldIndex != LastVisibleIndex)
                    {//forward a page
                        oldIndex = LastVisibleIndex;
                        CurrentPageIndex = CurrentPageIndex + 1;
                    }
                    //should be...
                    if (objIndex >= FirstVisibleIndex && objIndex <= LastVisibleIndex)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public virtual DataObject SelectFirstObject()
        {
            SelectedObjectIndex = FirstVisibleIndex;
            return SelectedObject;
        }

        public virtual DataObject SelectPreviousObject()
        {
            // With nothing selected the index is -1, so this becomes -2 and the indexer yields
            // null.
            SelectedObjectIndex -= 1;
            return SelectedObject;
        }

        public virtual DataObject SelectNextObject()
        {
            // With nothing selected, -1 + 1 selects the first item of the result.
            SelectedObjectIndex += 1;
            return SelectedObject;
        }

        public virtual DataObject SelectLastObject()
        {
            SelectedObjectIndex = LastVisibleIndex;
            return SelectedObject;
        }

        /// <summary>
        /// Returns the object that corresponds the the index in the query result.
        /// </summary>
        public virtual DataObject this[int index]
        {
            get
            {
                // May trigger an auto-run; returns null when no result exists or the index is
                // outside 0..Count-1.
                if (!RunQuery(false) || QueryResult.Count <= index || index < 0)
                    return null;
                return QueryResult[index];
            }
        }

        #endregion

        #region IValueTypeCollectionEvents Members

        public virtual void OnValueTypeCollectionChanged(ValueTypeCollection collection)
        {
            // Only changes to the sort columns mark the navigator dirty; changes to the visible
            // columns do not affect the query.
            if (collection.Field.Name == "sortedColumns")
            {
                IsDirty = true;
            }
        }

        #endregion

        #endregion

        #region ISecureObject Members

        public override DataObject SecurityParent
        {
            get
            {
                // Security checks are switched off while the container is fetched, so permissions
                // are inherited from the navigator container.
                using (CreateSecurityDisabler())
                {
                    return Session.GetService<SecurityService>().QueryNavigatorContainer;
                }
            }
        }

        #endregion


        private bool allowSetReadOnlyFields = false;

        [Transactional(TransactionMode.Disabled)]
        protected void SetProtectedProperty(string name, object value)
        {
            // Opens the gate checked by OnSetPropertyCheckProtectedFields; the finally block
            // closes it even if SetProperty throws.
            allowSetReadOnlyFields = true;
            try
            {
                SetProperty(name, value);
            }
            finally
            {
                allowSetReadOnlyFields = false;
            }
        }

        private void OnSetPropertyCheckProtectedFields(string name, Culture culture, object value)
        {
            // Rejects writes to properties without a public setter unless the navigator is being
            // removed or the write comes through SetProtectedProperty.
            if (!IsRemoving && !this.allowSetReadOnlyFields && !Type.Fields[name].PropertyInfo.CanWrite)
            {
                // A read-only reference to an object being removed may still be cleared, so
                // removal cascades do not throw.
                if (!(GetProperty(name) is DataObject) || !((DataObject)(GetProperty(name))).IsRemoving)
                {
                    throw new InvalidOperationException(name + " cannot be changed using public method SetProperty. Use SetProtectedProperty instead.");
                }
            }
        }

        #region Constructor

        protected override void OnCreate()
        {
            // A navigator needs a query, so creation must go through one of the overloads below.
            throw new Exception("QueryNavigator.OnCreate() - Use overload");
        }

        protected virtual void OnCreate(System.Type objectType)
        {
            // Creates a new Query entity for the given object type and stores it as the
            // navigator's own query.
            OnCreate((Query)Session.CreateObject(typeof(Query), objectType));
        }

        protected virtual void OnCreate(IQuery query)
        {
            OnCreate(query, false);
        }

        protected virtual void OnCreate(IQueryNavigator template)
        {
            // Copies the template's query so the new navigator does not share it.
            OnCreate(template, template.Query);
        }

        protected virtual void OnCreate(IQueryNavigator template, IQuery query)
        {
            // useAsTemplate true stores a new Query built from the given one rather than the
            // instance itself. The settings below are then copied one by one.
            OnCreate(query, true);
            SortByColumns(template.SortedColumns);
            GroupBy = template.GroupBy;
            VisibleColumns.Clear();
            foreach (string s in template.VisibleColumns)
            {
                VisibleColumns.Add(new StringStruct(s));
            }
            PagingEnabled = template.PagingEnabled;
            PageSize = template.PageSize;
            // The result is copied before the page index and selection, because both refer to
            // positions and objects in that result. Assigning GroupBy above already marked the
            // navigator dirty through OnPropertyChanged.
            if (template.HasResult)
            {
                QueryResult = template.QueryResult;
                CurrentPageIndex = template.CurrentPageIndex;
                SelectedObject = template.SelectedObject;
            }
            AutoRunQuery = template.AutoRunQuery;
        }

        protected virtual void OnCreate(IQuery query, bool useAsTemplate)
        {
            // The creating user, if any, is granted OwnerPermission on this navigator.
            if (query == null)
                throw new ArgumentNullException("query");
            if (Session.User != null)
            {
                Permissions.Allow(Session.User, OwnerPermission.Value, false);
            }
            SetProtectedProperty("Created", DateTime.Now);
            // A Query entity is stored as a persistent reference; any other IQuery goes to
            // queryNP.
            if (useAsTemplate)
                SetProtectedProperty("query",
                    Session.CreateObject(typeof(Query), query));
            else if (query is Query)
                SetProtectedProperty("query", query);
            else
                SetProtectedProperty("queryNP", query);

            RegisterEvents();
        }

        private void RegisterEvents()
        {
            // Runs on every call, which comes from OnCreate, OnLoad and each AutoRefresh change.
            QueryNavigatorManager.UpdateAutoRefreshObjectIds(this);

            // The flag is per in-memory instance, so QueryChanged is subscribed once per loaded
            // object.
            if (!eventsRegistered)
            {
                Query.QueryChanged += new EventHandler<QueryChangedArgs>(Query_QueryChanged);
                eventsRegistered = true;
            }
        }

        void Query_QueryChanged(object sender, QueryChangedArgs e)
        {
            // Changes from queries in other sessions are ignored.
            if (sender is IQuery && ((IQuery)sender).Session == this.Session)
            {
                IsDirty = true;
            }
        }

        protected override void OnLoad(bool reload)
        {
            // A reload may bring different IDs, so the cached result is dropped and rebuilt on the
            // next read.
            queryResultCache = null;
            RegisterEvents();
            base.OnLoad(reload);
        }

        #endregion

        #region Non persistent methods

        #region Query handling

        /// <returns>true if the query could be run, false if there was not
        /// sufficient information for the query to run.</returns>
        protected virtual bool RunQuery(bool force)
        {
            // Runs when forced, or when auto-run is on and the navigator is dirty or has no
            // result. Since && binds tighter than ||, force alone is enough.
            if (force || (this.AutoRunQuery || this.AutoRunQueryOnce) && (this.IsDirty || this.QueryResult == null))
            {
                // Cleared before executing, so a one-time auto-run happens only once.
                this.AutoRunQueryOnce = false;
                // calculate the sort information per the sorted columns
                // and group by
                string sort = "";
                // The group column is sorted first and ascending so that equal groups are
                // adjacent. The grouping walk depends on this, because it detects groups by
                // comparing neighbouring items.
                if (!String.IsNullOrEmpty(this.GroupBy))
                {
                    QueryNavigatorManager.AddSortColumn(ref sort, new SortedColumn(this.GroupBy, SortDirection.Ascending), null, null, this.Domain.Types, this.Query.ObjectType.SourceType);
                }

                foreach (SortedColumn column in SortedColumns)
                {
                    QueryNavigatorManager.AddSortColumn(ref sort, column, null, null, this.Domain.Types, this.Query.ObjectType.SourceType);
                }
                // Only the leading character of the built string is dropped before it becomes
                // Query.OrderBy.
                if(!String.IsNullOrEmpty(sort))
                {
                    sort = sort.Substring(1);
                }
                Query.OrderBy = sort;
                // Setting QueryResult raises QueryResultChanged and resets the grouping cache and
                // PageCount.
                this.QueryResult = Query.Execute();
                // Every new result starts on page 0.
                FirstPage();
                this.IsDirty = false;
            }
            return this.QueryResult != null;
        }

        private String GetEventName(string name)
        {
            // Example: a type named Nav with ID 42 gives "Nav_42_QueryResultChanged".
            return Type.Name + "_" + ID + "_" + name;
        }

        #endregion

        #region Grouping

        private int GetStartIndexForPageOnGrouping(int requestedPage)
        {
            int pageCount;
            return this.GetStartIndexForPageOnGrouping(requestedPage, out pageCount);
        }

        private int GetStartIndexForPageOnGrouping(int requestedPage, out int pageCount)
        {
            // With one item Count - 1 is 0 and 0 is returned; with an empty or missing result it
            // is -1 or -2. In all three cases pageCount stays 0.
            pageCount = 0;
            int retVal, maxVal = this.Count - 1;
            if (maxVal <= 0)
                return maxVal;
            int index = 0;
            int countOnCurrentPage = -1;
            bool added = false;
            object group = null;
            // isFirst stops the index from advancing after a cached start. The first uncached item
            // read is then treated as the beginning of a page.
            bool isFirst = true;
            // If GroupBy names no property of the source type, every item yields null and the
            // whole result counts as one group.
            PropertyInfo pi = Query.ObjectType.SourceType.GetProperty(GroupBy);
            while (pageCount < requestedPage)
            {
                if (!isFirst)
                    index++;
                // A cached start is used instead of re-reading items; pageCount advances only if
                // that start is before the last item.
                if (this.startIndexForPageOnGrouping_Cache.ContainsKey(pageCount))
                {
                    index = this.startIndexForPageOnGrouping_Cache[pageCount];
                    if(index<maxVal)
                    {
                        pageCount++;
                    }
                }
                else
                {
                    // Each distinct group value met in sequence increments the counter for the
                    // current page.
                    object currGroup = pi == null ? null : pi.GetValue(this[index], null);
                    if (isFirst || !Object.Equals(group, currGroup))
                    {
                        isFirst = false;
                        group = currGroup;
                        countOnCurrentPage++;
                        // When PageSize groups have been counted, the current item opens the next
                        // page. Example: PageSize 2 with groups A,A,B,C,C,D stores cache[0] = 3,
                        // so page 1 starts at index 3.
                        if (countOnCurrentPage == this.PageSize)
                        {
                            startIndexForPageOnGrouping_Cache.Add(pageCount, index);
                            added = true;
                            countOnCurrentPage = 0;
                            if (index < maxVal)
                            {
                                pageCount++;
                            }
                        }
                    }
                }
                if (index >= maxVal)
                    break;
            }
            // A copy of the updated cache is written back through SetProtectedProperty so the new
            // entries reach the persistent property.
            if (added)
            {
                SetProtectedProperty("startIndexForPageOnGrouping_Cache", new Dictionary<int, int>(startIndexForPageOnGrouping_Cache));
            }
            // On return pageCount is one more than the last page index the walk reached, which
            // PageCount uses as the grouped page count.
            pageCount++;
            return index;
        }

        #endregion

        public virtual void ViewColumns(IEnumerable<StringStruct> columns)
        {
            // Replaces the visible columns in the given order; nothing here marks the navigator
            // dirty.
            VisibleColumns.Clear();
            foreach (StringStruct column in columns)
            {
                VisibleColumns.Add(column);
            }
        }

        #endregion

        #region DO Events

        protected override void OnReference(DataObject referer, string propertyName, Culture culture)
        {
            using (CreateSecurityDisabler())
            {
                // RefCount has no setter, so it is changed through SetProtectedProperty with
                // security checks off.
                SetProtectedProperty("RefCount", RefCount + 1);
            }
            base.OnReference(referer, propertyName, culture);
        }

        protected override void OnDereference(DataObject referer, string propertyName, Culture culture)
        {
            using (CreateSecurityDisabler())
            {
                SetProtectedProperty("RefCount", RefCount - 1);
            }
            base.OnDereference(referer, propertyName, culture);
        }

        protected override void OnSetProperty(string name, Culture culture, object value)
        {
            OnSetPropertyCheckProtectedFields(name, culture, value);
            if (name == "SelectedObject")
            {
                using (CreateSecurityDisabler())
                {
                    // Security is disabled so the removal check and index lookup can read the
                    // current selection.
                    if (SelectedObject != null
                        && SelectedObject.IsRemoving)
                    {
                        // Records where the removed object sat so OnPropertyChanged can select the
                        // item now at that position.
                        deletedObjectIndex = SelectedObjectIndex;
                    }
                    base.OnSetProperty(name, culture, value);
                }
            }
            else
            {
                base.OnSetProperty(name, culture, value);
            }
        }

        protected override void OnPropertyChanged(string name, Culture culture, object value)
        {
            if (name == "AutoRefresh")
            {
                RegisterEvents();
            }
            if (name == "GroupBy")
            {
                this.IsDirty = true;
            }
            // A new page size or result makes cached grouped page starts invalid.
            if (name == "PageSize" || name == "queryResultIDs")
            {
                SetProtectedProperty("startIndexForPageOnGrouping_Cache", null);
            }
            if (name == "PageSize" || name == "queryResultIDs" || name == "PagingEnabled" || name == "GroupBy")
            {
                SetProtectedProperty("PageCount", null);
            }
            // 
            // Check for object removal
            // 
            if (name == "SelectedObject")
            {
                // After the selected object has been removed and the selection cleared, a
                // neighbour is chosen instead of raising the event directly.
                if (deletedObjectIndex > -1 && SelectedObject == null)
                {
                    int newIndex;
                    // Example: with deletedObjectIndex 4 and Count 4, index 3 (the new last item)
                    // is selected.
                    if(deletedObjectIndex >= Count)
                    {
                        newIndex = Count - 1;
                    }
                    else
                    {
                        newIndex = deletedObjectIndex;
                    };
                    // Reset before reassigning, so the nested SelectedObject change takes the else
                    // branch and raises SelectedObjectChanged rather than repeating this branch.
                    deletedObjectIndex = -1;
                    SelectedObjectIndex = newIndex;
                }
                else
                {
                    EventService.RaiseEvent(GetEventName("SelectedObjectChanged"), this, new QueryNavigatorEventArgs());
                }
            }
            // PageSize and PagingEnabled change which items are visible, so they are reported as a
            // page change as well.
            if (name == "CurrentPageIndex" || name == "PageSize" || name == "PagingEnabled")
            {
                EventService.RaiseEvent(GetEventName("CurrentPageIndexChanged"), this, new QueryNavigatorEventArgs());
            }
            base.OnPropertyChanged(name, culture, value);
        }

        #endregion
    }
}
