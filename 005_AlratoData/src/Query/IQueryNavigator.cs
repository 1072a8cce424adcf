using System;
using System.Collections.Generic;
using DataObjects.NET;

namespace Alrato.Data.Query
{
    /// <summary>
    /// Pages, sorts and selects within the result of a query; implemented by the stored navigator
    /// (Alrato.Data.Entities.QueryNavigator) and the in-memory one (Alrato.Data.Query.QueryNavigator).
    /// </summary>
    public interface IQueryNavigator
    {
        IQuery Query { get; }

        bool AutoRefresh { get; set; }

        bool AutoRunQuery { get; set; }

        bool PagingEnabled { get; }

        int PageSize { get; }

        int CurrentPageIndex { get; }

        int FirstVisibleIndex { get; }

        int LastVisibleIndex { get; }

        string GroupBy { get; }

        IList<string> VisibleColumns { get; }

        IList<SortedColumn> SortedColumns { get; }

        bool HasResult { get; }

        QueryResult QueryResult { get; set; }

        DataObject SelectedObject { get; set; }

        int SelectedObjectIndex { get; set; }

        /// <summary>
        /// Runs the query now, whether or not it is dirty.
        /// </summary>
        bool RunQuery();

        QueryResult GetCurrentPageAsQueryResult();

        void SortByColumns(params SortedColumn[] columns);

        DataObject SelectFirstObject();

        DataObject SelectPreviousObject();

        DataObject SelectNextObject();

        DataObject SelectLastObject();

        event EventHandler<QueryNavigatorEventArgs> SelectedObjectChanged;

        event EventHandler<QueryNavigatorEventArgs> SelectedObjectChangedAfterCommit;

        event EventHandler<QueryNavigatorEventArgs> CurrentPageIndexChangedAfterCommit;

        event EventHandler<QueryNavigatorEventArgs> QueryResultChangedAfterCommit;
    }
}
