// Stand-in for Infragistics.Win.UltraWinGrid, written from WinfraGrid and WinfraDataSource (013): UltraGrid is
// a DataGridView. Bound to an UltraDataSource it runs in virtual mode over the source's root band (child bands
// are not shown): one grid column per data column, cell values asked for from the source's rows, edits
// written to them in the column's data type and the row edit ended when the grid leaves the row (Esc cancels
// it), an add row at the bottom, deletes asked of the source, and header clicks turned into BeforeSortChange
// when HeaderClickAction is ExternalSortMulti. Any other DataSource (a DataTable or DataSet: its first table)
// is bound as usual.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinDataSource;

namespace Infragistics.Win.UltraWinGrid
{
	/// <summary>
	/// This stub has only Default, Yes and No; the Infragistics enum also has settings such as
	/// TemplateOnTop and TemplateOnBottom that choose where an add row is shown.
	/// </summary>
	public enum AllowAddNew
	{
		Default,
		Yes,
		No
	}

	/// <summary>
	/// This stub has only Default and ExternalSortMulti; the Infragistics enum also has Select,
	/// SortSingle, SortMulti and ExternalSortSingle.
	/// </summary>
	public enum HeaderClickAction
	{
		Default,
		ExternalSortMulti
	}

	public enum SortIndicator
	{
		None,
		Ascending,
		Descending
	}

	public delegate void BeforeSortChangeEventHandler(object sender, BeforeSortChangeEventArgs e);

	public class SortedColumnsCollection : ReadOnlyCollection<UltraGridColumn>
	{
		internal SortedColumnsCollection(IList<UltraGridColumn> columns)
			: base(columns)
		{
		}
	}

	/// <summary>
	/// The sorting asked for by a header click; SortedColumns hold the columns with their new indicators.
	/// </summary>
	public class BeforeSortChangeEventArgs : CancelEventArgs
	{
		private readonly SortedColumnsCollection sortedColumns;

		public BeforeSortChangeEventArgs(SortedColumnsCollection sortedColumns)
		{
			this.sortedColumns = sortedColumns;
		}

		public SortedColumnsCollection SortedColumns
		{
			get { return sortedColumns; }
		}
	}

	/// <summary>
	/// Grid-wide settings; Default allows adding, deleting and updating.
	/// </summary>
	public class UltraGridOverride
	{
		private readonly UltraGrid grid;
		private AllowAddNew allowAddNew;
		private DefaultableBoolean allowDelete;
		private DefaultableBoolean allowUpdate;
		private HeaderClickAction headerClickAction;

		internal UltraGridOverride(UltraGrid grid)
		{
			this.grid = grid;
		}

		public AllowAddNew AllowAddNew
		{
			get { return allowAddNew; }
			set { allowAddNew = value; grid.ApplySettings(); }
		}

		public DefaultableBoolean AllowDelete
		{
			get { return allowDelete; }
			set { allowDelete = value; grid.ApplySettings(); }
		}

		public DefaultableBoolean AllowUpdate
		{
			get { return allowUpdate; }
			set { allowUpdate = value; grid.ApplySettings(); }
		}

		public HeaderClickAction HeaderClickAction
		{
			get { return headerClickAction; }
			set { headerClickAction = value; grid.ApplySettings(); }
		}
	}

	public class UltraGridLayout
	{
		private readonly UltraGrid grid;
		private readonly UltraGridOverride gridOverride;
		private readonly BandsCollection bands;

		internal UltraGridLayout(UltraGrid grid)
		{
			this.grid = grid;
			gridOverride = new UltraGridOverride(grid);
			bands = new BandsCollection(new UltraGridBand(grid));
		}

		public UltraGridOverride Override
		{
			get { return gridOverride; }
		}

		public BandsCollection Bands
		{
			get { return bands; }
		}

		/// <summary>
		/// The grid's element for hit tests: the element at a point gives the row and cell there as context.
		/// </summary>
		public UIElement UIElement
		{
			get { return new UIElement(grid.ElementAt, grid); }
		}

		public RowScrollRegionsCollection RowScrollRegions
		{
			get { return new RowScrollRegionsCollection(new RowScrollRegion(grid)); }
		}
	}

	/// <summary>
	/// The grid shows one band, the root one.
	/// </summary>
	public class BandsCollection : ReadOnlyCollection<UltraGridBand>
	{
		/// <summary>
		/// This stub holds only the root band, so child rows are never shown; the Infragistics grid
		/// has one band for each level of a hierarchical data source and shows child bands under
		/// their parent rows.
		/// </summary>
		internal BandsCollection(UltraGridBand root)
			: base(new[] { root })
		{
		}
	}

	public class UltraGridBand
	{
		private readonly UltraGrid grid;

		internal UltraGridBand(UltraGrid grid)
		{
			this.grid = grid;
		}

		public ColumnsCollection Columns
		{
			get { return new ColumnsCollection(grid); }
		}

		/// <summary>
		/// Ends the edit of the row being added and makes the (new) add row the active row.
		/// </summary>
		public UltraGridRow AddNew()
		{
			return grid.AddNew();
		}
	}

	public class ColumnsCollection : IEnumerable<UltraGridColumn>
	{
		private readonly UltraGrid grid;

		internal ColumnsCollection(UltraGrid grid)
		{
			this.grid = grid;
		}

		public bool Exists(string key)
		{
			return grid.Columns.Contains(key);
		}

		public IEnumerator<UltraGridColumn> GetEnumerator()
		{
			foreach (DataGridViewColumn column in grid.Columns)
				yield return grid.ColumnOf(column);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public class UltraGridColumnHeader
	{
		private readonly DataGridViewColumn column;

		internal UltraGridColumnHeader(DataGridViewColumn column)
		{
			this.column = column;
		}

		public string Caption
		{
			get { return column.HeaderText; }
			set { column.HeaderText = value; }
		}
	}

	public class UltraGridColumn
	{
		private readonly UltraGrid grid;
		internal readonly DataGridViewColumn GridColumn;
		private readonly bool detached;
		private SortIndicator sortIndicator;

		internal UltraGridColumn(UltraGrid grid, DataGridViewColumn column, bool detached)
		{
			this.grid = grid;
			GridColumn = column;
			this.detached = detached;
		}

		public string Key
		{
			get { return GridColumn.Name; }
		}

		public UltraGridColumnHeader Header
		{
			get { return new UltraGridColumnHeader(GridColumn); }
		}

		public bool IsReadOnly
		{
			get { return GridColumn.ReadOnly || grid.ReadOnly; }
		}

		public SortIndicator SortIndicator
		{
			get { return sortIndicator; }
			set
			{
				sortIndicator = value;
				if (detached) return;
				GridColumn.HeaderCell.SortGlyphDirection = value == SortIndicator.Ascending ? SortOrder.Ascending
					: value == SortIndicator.Descending ? SortOrder.Descending : SortOrder.None;
			}
		}

		internal UltraGridColumn CopyWith(SortIndicator indicator)
		{
			UltraGridColumn copy = new UltraGridColumn(grid, GridColumn, true);
			copy.sortIndicator = indicator;
			return copy;
		}
	}

	/// <summary>
	/// A row of the grid, by its position (the same as its position in the data source).
	/// </summary>
	public class UltraGridRow
	{
		private readonly UltraGrid grid;
		/// <summary>
		/// Here a row is only a position. Each access gives a new object, and once rows are added
		/// or deleted above it, the same object names another data row. The Infragistics grid keeps
		/// one UltraGridRow object per row, and that object stays with its data.
		/// </summary>
		private readonly int index;

		internal UltraGridRow(UltraGrid grid, int index)
		{
			this.grid = grid;
			this.index = index;
		}

		internal int Index
		{
			get { return index; }
		}

		public int ListIndex
		{
			get { return index; }
		}

		public CellsCollection Cells
		{
			get { return new CellsCollection(grid, this); }
		}

		public bool IsAddRow
		{
			get { return grid.IsAddRow(index); }
		}

		public UltraGridBand Band
		{
			get { return grid.DisplayLayout.Bands[0]; }
		}

		public bool Selected
		{
			get { return index < grid.RowCount && grid.GridRows[index].Selected; }
			set { if (index < grid.RowCount) grid.GridRows[index].Selected = value; }
		}

		/// <summary>
		/// Shows the row's values anew.
		/// </summary>
		public void Refresh()
		{
			if (index < grid.RowCount) grid.InvalidateRow(index);
		}

		public override bool Equals(object obj)
		{
			UltraGridRow other = obj as UltraGridRow;
			return other != null && other.grid == grid && other.index == index;
		}

		public override int GetHashCode()
		{
			return index;
		}
	}

	public class CellsCollection : IEnumerable<UltraGridCell>
	{
		private readonly UltraGrid grid;
		private readonly UltraGridRow row;

		internal CellsCollection(UltraGrid grid, UltraGridRow row)
		{
			this.grid = grid;
			this.row = row;
		}

		public bool Exists(string key)
		{
			return grid.Columns.Contains(key);
		}

		public UltraGridCell this[string key]
		{
			get
			{
				if (!Exists(key)) throw new ArgumentException("No column with the key " + key, "key");
				return new UltraGridCell(grid, row, grid.ColumnOf(grid.Columns[key]));
			}
		}

		public IEnumerator<UltraGridCell> GetEnumerator()
		{
			foreach (DataGridViewColumn column in grid.Columns)
				yield return new UltraGridCell(grid, row, grid.ColumnOf(column));
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public class UltraGridCell
	{
		private readonly UltraGrid grid;
		private readonly UltraGridRow row;
		private readonly UltraGridColumn column;

		internal UltraGridCell(UltraGrid grid, UltraGridRow row, UltraGridColumn column)
		{
			this.grid = grid;
			this.row = row;
			this.column = column;
		}

		public UltraGridColumn Column
		{
			get { return column; }
		}

		public object Value
		{
			get { return grid.GetValue(row.Index, column.GridColumn); }
			set { grid.SetValue(row.Index, column.GridColumn, value); }
		}
	}

	public class RowsCollection : IEnumerable<UltraGridRow>
	{
		private readonly UltraGrid grid;

		internal RowsCollection(UltraGrid grid)
		{
			this.grid = grid;
		}

		/// <summary>
		/// The data rows (the add row at the bottom is not counted).
		/// </summary>
		public int Count
		{
			get { return grid.DataRowCount; }
		}

		public UltraGridRow this[int index]
		{
			get
			{
				if (index < 0 || index >= Count) throw new ArgumentOutOfRangeException("index");
				return new UltraGridRow(grid, index);
			}
		}

		public UltraGridRow GetRowWithListIndex(int listIndex)
		{
			return listIndex >= 0 && listIndex < Count ? new UltraGridRow(grid, listIndex) : null;
		}

		public IEnumerator<UltraGridRow> GetEnumerator()
		{
			int count = Count;
			for (int i = 0; i < count; i++)
				yield return new UltraGridRow(grid, i);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public class SelectedRowsCollection : IEnumerable<UltraGridRow>
	{
		private readonly UltraGrid grid;

		internal SelectedRowsCollection(UltraGrid grid)
		{
			this.grid = grid;
		}

		private List<UltraGridRow> Rows()
		{
			List<UltraGridRow> rows = new List<UltraGridRow>();
			foreach (DataGridViewRow row in grid.SelectedRows)
				if (row.Index >= 0 && row.Index < grid.DataRowCount)
					rows.Add(new UltraGridRow(grid, row.Index));
			rows.Sort((a, b) => a.Index.CompareTo(b.Index));
			return rows;
		}

		public int Count
		{
			get { return Rows().Count; }
		}

		public void CopyTo(UltraGridRow[] array, int index)
		{
			Rows().CopyTo(array, index);
		}

		public void Clear()
		{
			grid.ClearSelection();
		}

		public IEnumerator<UltraGridRow> GetEnumerator()
		{
			return Rows().GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public class Selected
	{
		private readonly SelectedRowsCollection rows;

		internal Selected(UltraGrid grid)
		{
			rows = new SelectedRowsCollection(grid);
		}

		public SelectedRowsCollection Rows
		{
			get { return rows; }
		}
	}

	public class RowScrollRegionsCollection : ReadOnlyCollection<RowScrollRegion>
	{
		internal RowScrollRegionsCollection(RowScrollRegion region)
			: base(new[] { region })
		{
		}
	}

	/// <summary>
	/// The scrolling part of the grid; VisibleRows are the rows shown in it now.
	/// </summary>
	public class RowScrollRegion
	{
		private readonly UltraGrid grid;

		internal RowScrollRegion(UltraGrid grid)
		{
			this.grid = grid;
		}

		public IList<VisibleRow> VisibleRows
		{
			get
			{
				List<VisibleRow> rows = new List<VisibleRow>();
				int first = grid.FirstDisplayedScrollingRowIndex;
				if (first < 0) return rows;
				int count = grid.DisplayedRowCount(true);
				for (int i = first; i < first + count && i < grid.DataRowCount; i++)
					rows.Add(new VisibleRow(new UltraGridRow(grid, i)));
				return rows;
			}
		}
	}

	public class VisibleRow
	{
		private readonly UltraGridRow row;

		internal VisibleRow(UltraGridRow row)
		{
			this.row = row;
		}

		public UltraGridRow Row
		{
			get { return row; }
		}
	}

	/// <summary>
	/// This stub builds the grid on the WinForms DataGridView, so every public DataGridView member
	/// is inherited here as well; the Infragistics UltraGrid is a control of its own and not a
	/// DataGridView.
	/// </summary>
	public class UltraGrid : DataGridView
	{
		private object dataSource;
		private UltraDataSource source;
		private readonly UltraGridLayout layout;
		private readonly Dictionary<DataGridViewColumn, UltraGridColumn> columns = new Dictionary<DataGridViewColumn, UltraGridColumn>();
		private readonly Selected selected;
		private int updating;
		private bool pendingStructure;
		private bool pendingRows;
		private int activeRowIndex = -1;

		public event BeforeSortChangeEventHandler BeforeSortChange;

		public UltraGrid()
		{
			layout = new UltraGridLayout(this);
			selected = new Selected(this);
		}

		[DefaultValue(null)]
		public new object DataSource
		{
			get { return dataSource; }
			set
			{
				if (source != null)
				{
					source.StructureChanged -= Source_StructureChanged;
					source.RowsChanged -= Source_RowsChanged;
					source.RowChanged -= Source_RowChanged;
				}
				dataSource = value;
				source = value as UltraDataSource;
				if (source != null)
				{
					base.DataSource = null;
					AllowUserToAddRows = false;
					RowCount = 0;
					Columns.Clear();
					columns.Clear();
					VirtualMode = true;
					source.StructureChanged += Source_StructureChanged;
					source.RowsChanged += Source_RowsChanged;
					source.RowChanged += Source_RowChanged;
					SyncColumns();
					SyncRows();
				}
				else
				{
					VirtualMode = false;
					columns.Clear();
					DataSet dataSet = value as DataSet;
					base.DataSource = value;
					// The Infragistics grid bound to a DataSet shows its first table as the root
					// band and the table's relations as child bands; this stub shows that table
					// alone.
					if (dataSet != null && dataSet.Tables.Count > 0)
						DataMember = dataSet.Tables[0].TableName;
				}
				ApplySettings();
			}
		}

		[Browsable(false)]
		public UltraGridLayout DisplayLayout
		{
			get { return layout; }
		}

		[Browsable(false)]
		public new RowsCollection Rows
		{
			get { return new RowsCollection(this); }
		}

		internal DataGridViewRowCollection GridRows
		{
			get { return base.Rows; }
		}

		[Browsable(false)]
		public Selected Selected
		{
			get { return selected; }
		}

		[Browsable(false)]
		public UltraGridRow ActiveRow
		{
			get { return CurrentCellAddress.Y < 0 ? null : new UltraGridRow(this, CurrentCellAddress.Y); }
			set
			{
				if (value == null || value.Index >= RowCount)
				{
					CurrentCell = null;
					return;
				}
				foreach (DataGridViewColumn column in Columns)
					if (column.Visible)
					{
						CurrentCell = base.Rows[value.Index].Cells[column.Index];
						return;
					}
			}
		}

		/// <summary>
		/// Holds back showing changes of the data source until the matching EndUpdate.
		/// </summary>
		public void BeginUpdate()
		{
			updating++;
		}

		public void EndUpdate()
		{
			if (updating > 0) updating--;
			if (updating > 0) return;
			if (pendingStructure) SyncColumns();
			if (pendingStructure || pendingRows) SyncRows();
			pendingStructure = pendingRows = false;
			Invalidate();
		}

		protected virtual void OnAfterRowActivate()
		{
		}

		protected override void OnCurrentCellChanged(EventArgs e)
		{
			base.OnCurrentCellChanged(e);
			int index = CurrentCellAddress.Y;
			if (index == activeRowIndex) return;
			// Leaving a row ends its edit (as RowValidating does where the grid raises it).
			int left = activeRowIndex;
			activeRowIndex = index;
			if (left >= 0) EndRowEdit(left);
			if (index >= 0) OnAfterRowActivate();
		}

		#region Settings

		private bool ShowsAddRow
		{
			get
			{
				// Here a bottom add row shows for Default and Yes alike; the Infragistics grid
				// shows a template add row only for its template and fixed add row settings of
				// AllowAddNew.
				return source != null && !source.ReadOnly && layout.Override.AllowAddNew != AllowAddNew.No
					&& layout.Override.AllowUpdate != DefaultableBoolean.False && Columns.Count > 0;
			}
		}

		internal void ApplySettings()
		{
			UltraGridOverride o = layout.Override;
			ReadOnly = o.AllowUpdate == DefaultableBoolean.False || (source != null && source.ReadOnly);
			AllowUserToDeleteRows = o.AllowDelete != DefaultableBoolean.False && !(source != null && source.ReadOnly);
			// The add row of a data source is the grid's own last row; a bound list uses the grid's new row.
			AllowUserToAddRows = source == null && o.AllowAddNew != AllowAddNew.No && !ReadOnly;
			foreach (DataGridViewColumn column in Columns)
				if (source != null)
					column.SortMode = o.HeaderClickAction == HeaderClickAction.ExternalSortMulti
						? DataGridViewColumnSortMode.Programmatic : DataGridViewColumnSortMode.NotSortable;
			if (source != null) SyncRows();
		}

		#endregion

		#region Data source

		internal int DataRowCount
		{
			get
			{
				if (source != null) return source.Rows.Count;
				return AllowUserToAddRows ? Math.Max(0, RowCount - 1) : RowCount;
			}
		}

		internal bool IsAddRow(int index)
		{
			if (source != null)
				return index == source.Rows.Count || (index >= 0 && index < source.Rows.Count && source.Rows[index].IsAdding);
			return index >= 0 && index < RowCount && base.Rows[index].IsNewRow;
		}

		internal UltraGridColumn ColumnOf(DataGridViewColumn column)
		{
			UltraGridColumn result;
			if (!columns.TryGetValue(column, out result))
				columns[column] = result = new UltraGridColumn(this, column, false);
			return result;
		}

		private void Source_StructureChanged(object sender, EventArgs e)
		{
			if (updating > 0) pendingStructure = true;
			else
			{
				SyncColumns();
				SyncRows();
			}
		}

		private void Source_RowsChanged(object sender, EventArgs e)
		{
			if (updating > 0) pendingRows = true;
			else SyncRows();
		}

		private void Source_RowChanged(UltraDataRow row)
		{
			if (updating == 0 && row.Index >= 0 && row.Index < RowCount) InvalidateRow(row.Index);
		}

		private void SyncColumns()
		{
			List<string> keys = new List<string>();
			foreach (UltraDataColumn dataColumn in source.Band.Columns)
			{
				keys.Add(dataColumn.Key);
				Type type = Nullable.GetUnderlyingType(dataColumn.DataType) ?? dataColumn.DataType;
				DataGridViewColumn column = Columns.Contains(dataColumn.Key) ? Columns[dataColumn.Key] : null;
				bool check = type == typeof(bool);
				if (column != null && (column is DataGridViewCheckBoxColumn) != check)
				{
					Columns.Remove(column);
					columns.Remove(column);
					column = null;
				}
				if (column == null)
				{
					column = check ? (DataGridViewColumn)new DataGridViewCheckBoxColumn() : new DataGridViewTextBoxColumn();
					column.Name = dataColumn.Key;
					column.HeaderText = dataColumn.Key;
					Columns.Add(column);
				}
				column.ValueType = type;
				// Values that cannot be typed in (objects) are shown only.
				column.ReadOnly = dataColumn.ReadOnly == DefaultableBoolean.True || !Editable(type);
			}
			foreach (DataGridViewColumn column in new List<DataGridViewColumn>(ColumnsOf()))
				if (!keys.Contains(column.Name))
				{
					Columns.Remove(column);
					columns.Remove(column);
				}
			ApplySettings();
		}

		private IEnumerable<DataGridViewColumn> ColumnsOf()
		{
			foreach (DataGridViewColumn column in Columns)
				yield return column;
		}

		private static bool Editable(Type type)
		{
			return type == typeof(string) || type == typeof(object) || TypeDescriptor.GetConverter(type).CanConvertFrom(typeof(string));
		}

		private void SyncRows()
		{
			if (source == null) return;
			int count = Columns.Count == 0 ? 0 : source.Rows.Count + (ShowsAddRow ? 1 : 0);
			if (RowCount != count) RowCount = count;
			Invalidate();
		}

		internal object GetValue(int rowIndex, DataGridViewColumn column)
		{
			if (source == null)
				return rowIndex < RowCount ? base.Rows[rowIndex].Cells[column.Index].Value : null;
			return rowIndex >= 0 && rowIndex < source.Rows.Count ? source.Rows[rowIndex].GetCellValue(column.Name, true) : null;
		}

		internal void SetValue(int rowIndex, DataGridViewColumn column, object value)
		{
			if (source == null)
			{
				base.Rows[rowIndex].Cells[column.Index].Value = value;
				return;
			}
			UltraDataColumn dataColumn = source.Band.Columns[column.Name];
			value = ToDataType(value, dataColumn.DataType);
			// Nothing typed into the add row starts no row.
			if (rowIndex == source.Rows.Count && (value == null || value == DBNull.Value || "".Equals(value))) return;
			UltraDataRow row = rowIndex == source.Rows.Count ? source.Rows.AddNew() : source.Rows[rowIndex];
			row.SetCellValue(dataColumn, value);
			if (rowIndex < RowCount) InvalidateCell(column.Index, rowIndex);
		}

		/// <summary>
		/// Typed text as a value of the column's data type (empty text: null); text that does not parse throws.
		/// </summary>
		private static object ToDataType(object value, Type dataType)
		{
			string text = value as string;
			if (text == null || dataType == typeof(string) || dataType == typeof(object)) return value;
			if (text.Trim().Length == 0) return null;
			Type type = Nullable.GetUnderlyingType(dataType) ?? dataType;
			return TypeDescriptor.GetConverter(type).ConvertFromString(text.Trim());
		}

		/// <summary>
		/// Ends the edit of a row of the data source; a failure shows in the row's error text.
		/// </summary>
		private void EndRowEdit(int rowIndex)
		{
			if (source == null || rowIndex < 0 || rowIndex >= source.Rows.Count) return;
			UltraDataRow row = source.Rows[rowIndex];
			if (!row.IsEditing) return;
			try
			{
				row.EndEdit();
				base.Rows[rowIndex].ErrorText = "";
			}
			catch (Exception ex)
			{
				if (row.IsAdding) row.CancelEdit();
				if (rowIndex < RowCount) base.Rows[rowIndex].ErrorText = ex.Message;
			}
		}

		internal UltraGridRow AddNew()
		{
			if (source == null)
			{
				ActiveRow = new UltraGridRow(this, RowCount - 1);
				return ActiveRow;
			}
			if (CurrentCellAddress.Y >= 0) EndRowEdit(CurrentCellAddress.Y);
			if (!ShowsAddRow) return null;
			UltraGridRow addRow = new UltraGridRow(this, source.Rows.Count);
			ActiveRow = addRow;
			return addRow;
		}

		internal UIElement ElementAt(Point point)
		{
			HitTestInfo hit = HitTest(point.X, point.Y);
			if (hit.RowIndex < 0) return null;
			UltraGridRow row = new UltraGridRow(this, hit.RowIndex);
			UltraGridCell cell = hit.ColumnIndex < 0 ? null : new UltraGridCell(this, row, ColumnOf(Columns[hit.ColumnIndex]));
			return new UIElement(null, cell, row, this);
		}

		protected override void OnCellValueNeeded(DataGridViewCellValueEventArgs e)
		{
			base.OnCellValueNeeded(e);
			if (source != null && e.RowIndex < source.Rows.Count)
				e.Value = source.Rows[e.RowIndex].GetCellValue(Columns[e.ColumnIndex].Name, true);
		}

		protected override void OnCellValuePushed(DataGridViewCellValueEventArgs e)
		{
			base.OnCellValuePushed(e);
			// Text that does not parse throws, and the grid shows the error (OnDataError).
			if (source != null) SetValue(e.RowIndex, Columns[e.ColumnIndex], e.Value);
		}

		protected override void OnRowValidating(DataGridViewCellCancelEventArgs e)
		{
			base.OnRowValidating(e);
			EndRowEdit(e.RowIndex);
		}

		protected override void OnValidating(CancelEventArgs e)
		{
			if (IsCurrentCellInEditMode) EndEdit();
			if (CurrentCellAddress.Y >= 0) EndRowEdit(CurrentCellAddress.Y);
			base.OnValidating(e);
		}

		protected override bool ProcessDataGridViewKey(KeyEventArgs e)
		{
			if (source != null && !IsCurrentCellInEditMode)
			{
				// Esc outside a cell edit drops the row's edits.
				int index = CurrentCellAddress.Y;
				if (e.KeyCode == Keys.Escape && index >= 0 && index < source.Rows.Count && source.Rows[index].IsEditing)
				{
					source.Rows[index].CancelEdit();
					if (index < RowCount) InvalidateRow(index);
					return true;
				}
				// Del asks the data source to delete each selected row.
				if (e.KeyCode == Keys.Delete && AllowUserToDeleteRows)
				{
					// This stub deletes the selected rows without asking; the Infragistics grid
					// first shows a prompt asking the user to confirm the delete, unless a
					// BeforeRowsDeleted handler turns that prompt off.
					List<DataGridViewRow> rows = new List<DataGridViewRow>();
					foreach (DataGridViewRow row in SelectedRows)
						rows.Add(row);
					rows.Sort((a, b) => b.Index.CompareTo(a.Index));
					foreach (DataGridViewRow row in rows)
						if (row.Index >= 0 && row.Index < source.Rows.Count)
							OnUserDeletingRow(new DataGridViewRowCancelEventArgs(row));
					return rows.Count > 0;
				}
			}
			return base.ProcessDataGridViewKey(e);
		}

		protected override void OnUserDeletingRow(DataGridViewRowCancelEventArgs e)
		{
			base.OnUserDeletingRow(e);
			if (source == null || e.Cancel) return;
			// The data source takes the row out (or keeps it); the grid follows its row count.
			e.Cancel = true;
			int index = e.Row.Index;
			if (index >= 0 && index < source.Rows.Count)
				source.Rows[index].Delete();
		}

		protected override void OnColumnHeaderMouseClick(DataGridViewCellMouseEventArgs e)
		{
			base.OnColumnHeaderMouseClick(e);
			if (source == null || e.Button != MouseButtons.Left || e.ColumnIndex < 0
				|| layout.Override.HeaderClickAction != HeaderClickAction.ExternalSortMulti)
				return;
			UltraGridColumn column = ColumnOf(Columns[e.ColumnIndex]);
			SortIndicator indicator = column.SortIndicator == SortIndicator.Ascending ? SortIndicator.Descending : SortIndicator.Ascending;
			// SortedColumns holds only the clicked column, and a click always clears the
			// indicators on the other columns. With ExternalSortMulti, the Infragistics grid lets
			// a Ctrl-click add the column to those already sorted, and SortedColumns then lists
			// them all.
			BeforeSortChangeEventArgs args = new BeforeSortChangeEventArgs(new SortedColumnsCollection(new[] { column.CopyWith(indicator) }));
			if (BeforeSortChange != null) BeforeSortChange(this, args);
			if (args.Cancel) return;
			foreach (DataGridViewColumn other in Columns)
				ColumnOf(other).SortIndicator = SortIndicator.None;
			column.SortIndicator = indicator;
		}

		// Mono's DataGridView hides the tool tip of a row's error icon only while the mouse is over the header of
		// a row with an error, so the grid hides it when the mouse moves elsewhere or leaves the grid.
		private static readonly MethodInfo mouseLeftErrorIcon = typeof(DataGridView).GetMethod("MouseLeftErrorIcon", BindingFlags.Instance | BindingFlags.NonPublic);
		private bool overError;

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			HitTestInfo hit = HitTest(e.X, e.Y);
			bool over = hit.Type == DataGridViewHitTestType.RowHeader && hit.RowIndex >= 0 && hit.RowIndex < RowCount
				&& !string.IsNullOrEmpty(base.Rows[hit.RowIndex].ErrorText);
			if (overError && !over) HideErrorToolTip();
			overError = over;
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			if (overError) HideErrorToolTip();
			overError = false;
		}

		private void HideErrorToolTip()
		{
			if (mouseLeftErrorIcon != null) mouseLeftErrorIcon.Invoke(this, new object[] { null });
		}

		/// <summary>
		/// The Infragistics grid raises its Error event for a value that does not fit and, if no
		/// handler stops it, shows a message box; this stub never shows a dialog.
		/// </summary>
		protected override void OnDataError(bool displayErrorDialogIfNoHandler, DataGridViewDataErrorEventArgs e)
		{
			// A value that does not fit its column shows in the row's error text instead of a dialog.
			base.OnDataError(false, e);
			e.ThrowException = false;
			if (e.RowIndex >= 0 && e.RowIndex < RowCount && e.Exception != null)
				base.Rows[e.RowIndex].ErrorText = e.Exception.Message;
		}

		#endregion
	}
}
