// Stand-in for Infragistics.Win.UltraWinDataSource, written from WinfraDataSource and its helpers (013/Data):
// a data source of bands, columns and rows whose cell values are asked for on demand. The row count is set
// with SetCount; a cell not yet known is asked for through OnCellDataRequested and kept in the row until
// ResetCachedValues; an edit (made by UltraGrid) is kept in the row, reported through OnCellDataUpdated and
// closed with OnRowEndEdit or OnRowCancelEdit; deleting a row goes through OnRowDeleting, which can cancel.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Infragistics.Win;

namespace Infragistics.Win.UltraWinDataSource
{
	public class UltraDataSource : Component
	{
		private readonly UltraDataBand band;
		private readonly UltraDataRowsCollection rows;

		/// <summary>Bands or columns changed (for the grid showing this source).</summary>
		internal event EventHandler StructureChanged;
		/// <summary>The root rows changed in number or all their values were reset.</summary>
		internal event EventHandler RowsChanged;
		/// <summary>The values of one row were reset.</summary>
		internal event Action<UltraDataRow> RowChanged;

		public UltraDataSource()
		{
			band = new UltraDataBand(this, "Band 0");
			rows = new UltraDataRowsCollection(this, band, null);
		}

		public UltraDataBand Band
		{
			get { return band; }
		}

		public UltraDataRowsCollection Rows
		{
			get { return rows; }
		}

		[DefaultValue(false)]
		public bool ReadOnly { get; set; }

		// The data source calls these at the moments their names tell; a subclass fills in or saves the data.
		protected virtual void OnInitializeRowsCollection(InitializeRowsCollectionEventArgs e)
		{
		}

		protected virtual void OnInitializeDataRow(InitializeDataRowEventArgs e)
		{
		}

		protected virtual void OnCellDataRequested(CellDataRequestedEventArgs e)
		{
		}

		protected virtual void OnCellDataUpdated(CellDataUpdatedEventArgs e)
		{
		}

		protected virtual void OnRowBeginEdit(RowBeginEditEventArgs e)
		{
		}

		protected virtual void OnRowCancelEdit(RowCancelEditEventArgs e)
		{
		}

		protected virtual void OnRowEndEdit(RowEndEditEventArgs e)
		{
		}

		protected virtual void OnRowDeleting(RowDeletingEventArgs e)
		{
		}

		internal void RaiseInitializeRowsCollection(UltraDataRowsCollection collection)
		{
			OnInitializeRowsCollection(new InitializeRowsCollectionEventArgs(collection));
		}

		internal void RaiseInitializeDataRow(UltraDataRow row)
		{
			OnInitializeDataRow(new InitializeDataRowEventArgs(row));
		}

		internal object RequestCellData(UltraDataRow row, UltraDataColumn column)
		{
			CellDataRequestedEventArgs e = new CellDataRequestedEventArgs(row, column);
			OnCellDataRequested(e);
			return e.Data;
		}

		internal void RaiseCellDataUpdated(UltraDataRow row, UltraDataColumn column)
		{
			OnCellDataUpdated(new CellDataUpdatedEventArgs(row, column));
		}

		internal void RaiseRowBeginEdit()
		{
			OnRowBeginEdit(new RowBeginEditEventArgs());
		}

		internal void RaiseRowCancelEdit()
		{
			OnRowCancelEdit(new RowCancelEditEventArgs());
		}

		internal void RaiseRowEndEdit(UltraDataRow row)
		{
			OnRowEndEdit(new RowEndEditEventArgs(row));
		}

		internal bool RaiseRowDeleting(UltraDataRow row)
		{
			RowDeletingEventArgs e = new RowDeletingEventArgs(row);
			OnRowDeleting(e);
			return !e.Cancel;
		}

		internal void RaiseStructureChanged()
		{
			if (StructureChanged != null) StructureChanged(this, EventArgs.Empty);
		}

		internal void RaiseRowsChanged(UltraDataRowsCollection collection)
		{
			if (collection == rows && RowsChanged != null) RowsChanged(this, EventArgs.Empty);
		}

		internal void RaiseRowChanged(UltraDataRow row)
		{
			if (row.ParentCollection == rows && RowChanged != null) RowChanged(row);
		}
	}

	public class UltraDataBand
	{
		private readonly UltraDataSource source;
		private readonly UltraDataColumnsCollection columns;
		private readonly UltraDataBandsCollection childBands;
		private string key;

		internal UltraDataBand(UltraDataSource source, string key)
		{
			this.source = source;
			this.key = key;
			columns = new UltraDataColumnsCollection(this);
			childBands = new UltraDataBandsCollection(source);
		}

		internal UltraDataSource Source
		{
			get { return source; }
		}

		public string Key
		{
			get { return key; }
			set { key = value; }
		}

		public UltraDataColumnsCollection Columns
		{
			get { return columns; }
		}

		public UltraDataBandsCollection ChildBands
		{
			get { return childBands; }
		}
	}

	public class UltraDataBandsCollection : Collection<UltraDataBand>
	{
		private readonly UltraDataSource source;

		internal UltraDataBandsCollection(UltraDataSource source)
		{
			this.source = source;
		}

		/// <summary>
		/// The child band with this key, made when there is none (so rebuilding a structure keeps its bands).
		/// </summary>
		public UltraDataBand Add(string key)
		{
			foreach (UltraDataBand band in this)
				if (band.Key == key)
					return band;
			UltraDataBand added = new UltraDataBand(source, key);
			Add(added);
			return added;
		}

		protected override void InsertItem(int index, UltraDataBand item)
		{
			base.InsertItem(index, item);
			source.RaiseStructureChanged();
		}

		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);
			source.RaiseStructureChanged();
		}
	}

	public class UltraDataColumnsCollection : Collection<UltraDataColumn>
	{
		private readonly UltraDataBand band;

		internal UltraDataColumnsCollection(UltraDataBand band)
		{
			this.band = band;
		}

		public bool Exists(string key)
		{
			return Find(key) != null;
		}

		public UltraDataColumn this[string key]
		{
			get
			{
				UltraDataColumn column = Find(key);
				if (column == null) throw new ArgumentException("No column with the key " + key, "key");
				return column;
			}
		}

		public UltraDataColumn Add(string key, Type dataType)
		{
			if (Exists(key)) throw new ArgumentException("A column with the key " + key + " exists already", "key");
			UltraDataColumn column = new UltraDataColumn(band, key, dataType);
			Add(column);
			return column;
		}

		private UltraDataColumn Find(string key)
		{
			foreach (UltraDataColumn column in this)
				if (column.Key == key)
					return column;
			return null;
		}

		protected override void InsertItem(int index, UltraDataColumn item)
		{
			base.InsertItem(index, item);
			band.Source.RaiseStructureChanged();
		}

		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);
			band.Source.RaiseStructureChanged();
		}
	}

	public class UltraDataColumn
	{
		private readonly UltraDataBand band;
		private readonly string key;
		private Type dataType;
		private DefaultableBoolean readOnly;

		internal UltraDataColumn(UltraDataBand band, string key, Type dataType)
		{
			this.band = band;
			this.key = key;
			this.dataType = dataType ?? typeof(string);
		}

		public string Key
		{
			get { return key; }
		}

		public Type DataType
		{
			get { return dataType; }
			set
			{
				dataType = value ?? typeof(string);
				band.Source.RaiseStructureChanged();
			}
		}

		public DefaultableBoolean ReadOnly
		{
			get { return readOnly; }
			set
			{
				readOnly = value;
				band.Source.RaiseStructureChanged();
			}
		}

		public object Tag { get; set; }
	}

	/// <summary>
	/// Rows of one band under one parent row; row objects are made when first asked for and kept until the
	/// count drops below them or the collection is cleared.
	/// </summary>
	public class UltraDataRowsCollection
	{
		private readonly UltraDataSource source;
		private readonly UltraDataBand band;
		private readonly UltraDataRow parentRow;
		private readonly List<UltraDataRow> rows = new List<UltraDataRow>();
		private bool initialized;

		internal UltraDataRowsCollection(UltraDataSource source, UltraDataBand band, UltraDataRow parentRow)
		{
			this.source = source;
			this.band = band;
			this.parentRow = parentRow;
		}

		internal UltraDataSource Source
		{
			get { return source; }
		}

		public UltraDataBand Band
		{
			get { return band; }
		}

		public UltraDataRow ParentRow
		{
			get { return parentRow; }
		}

		public int Count
		{
			get
			{
				EnsureInitialized();
				return rows.Count;
			}
		}

		public UltraDataRow this[int index]
		{
			get
			{
				EnsureInitialized();
				UltraDataRow row = rows[index];
				if (row == null)
				{
					row = new UltraDataRow(this, index);
					rows[index] = row;
					source.RaiseInitializeDataRow(row);
				}
				return row;
			}
		}

		public void SetCount(int count)
		{
			if (count < 0) throw new ArgumentOutOfRangeException("count");
			if (count < rows.Count)
			{
				Detach(count);
				rows.RemoveRange(count, rows.Count - count);
			}
			while (rows.Count < count)
				rows.Add(null);
			source.RaiseRowsChanged(this);
		}

		public void ResetCachedValues()
		{
			foreach (UltraDataRow row in rows)
				if (row != null)
					row.ClearValues();
			source.RaiseRowsChanged(this);
		}

		public void Clear()
		{
			Detach(0);
			rows.Clear();
			source.RaiseRowsChanged(this);
		}

		/// <summary>
		/// Adds a row at the end for a row the grid is adding.
		/// </summary>
		internal UltraDataRow AddNew()
		{
			rows.Add(null);
			UltraDataRow row = this[rows.Count - 1];
			row.IsAdding = true;
			source.RaiseRowsChanged(this);
			return row;
		}

		internal void Remove(UltraDataRow row)
		{
			int index = row.Index;
			if (index < 0) return;
			rows.RemoveAt(index);
			row.Index = -1;
			for (int i = index; i < rows.Count; i++)
				if (rows[i] != null)
					rows[i].Index = i;
			source.RaiseRowsChanged(this);
		}

		private void Detach(int from)
		{
			for (int i = from; i < rows.Count; i++)
				if (rows[i] != null)
					rows[i].Index = -1;
		}

		private void EnsureInitialized()
		{
			if (initialized) return;
			initialized = true;
			source.RaiseInitializeRowsCollection(this);
		}
	}

	public class UltraDataRow
	{
		private readonly UltraDataRowsCollection parentCollection;
		private readonly Dictionary<UltraDataColumn, object> values = new Dictionary<UltraDataColumn, object>();
		private readonly List<UltraDataColumn> editedColumns = new List<UltraDataColumn>();
		private bool editing;

		internal UltraDataRow(UltraDataRowsCollection parentCollection, int index)
		{
			this.parentCollection = parentCollection;
			Index = index;
		}

		/// <summary>
		/// Position in the parent collection; -1 once the row is no longer in it.
		/// </summary>
		public int Index { get; internal set; }

		public UltraDataBand Band
		{
			get { return parentCollection.Band; }
		}

		public UltraDataRow ParentRow
		{
			get { return parentCollection.ParentRow; }
		}

		public UltraDataRowsCollection ParentCollection
		{
			get { return parentCollection; }
		}

		/// <summary>A row the grid added and whose edit has not ended yet.</summary>
		internal bool IsAdding { get; set; }

		internal bool IsEditing
		{
			get { return editing; }
		}

		/// <summary>
		/// Forgets the kept values, so they are asked for again.
		/// </summary>
		public void ResetCachedValues()
		{
			ClearValues();
			parentCollection.Source.RaiseRowChanged(this);
		}

		internal void ClearValues()
		{
			values.Clear();
		}

		/// <summary>
		/// The kept value of the cell; one not yet known is asked for from the data source when requestData,
		/// else null.
		/// </summary>
		public object GetCellValue(string key, bool requestData)
		{
			UltraDataColumn column = Band.Columns[key];
			object value;
			if (values.TryGetValue(column, out value) || !requestData)
				return value;
			value = parentCollection.Source.RequestCellData(this, column);
			if (Index >= 0) values[column] = value;
			return value;
		}

		internal void SetCellValue(UltraDataColumn column, object value)
		{
			BeginEdit();
			values[column] = value;
			if (!editedColumns.Contains(column)) editedColumns.Add(column);
			parentCollection.Source.RaiseCellDataUpdated(this, column);
		}

		internal void BeginEdit()
		{
			if (editing) return;
			editing = true;
			editedColumns.Clear();
			parentCollection.Source.RaiseRowBeginEdit();
		}

		internal void EndEdit()
		{
			if (!editing) return;
			editing = false;
			editedColumns.Clear();
			try
			{
				parentCollection.Source.RaiseRowEndEdit(this);
			}
			finally
			{
				IsAdding = false;
			}
		}

		/// <summary>
		/// Drops the edited values (a row being added is taken out again).
		/// </summary>
		internal void CancelEdit()
		{
			if (!editing) return;
			editing = false;
			foreach (UltraDataColumn column in editedColumns)
				values.Remove(column);
			editedColumns.Clear();
			parentCollection.Source.RaiseRowCancelEdit();
			if (IsAdding)
			{
				IsAdding = false;
				parentCollection.Remove(this);
			}
		}

		/// <summary>
		/// Asks the data source whether the row may go, and takes it out when it may.
		/// </summary>
		internal bool Delete()
		{
			if (!parentCollection.Source.RaiseRowDeleting(this)) return false;
			if (Index >= 0) parentCollection.Remove(this);
			return true;
		}
	}

	public class InitializeRowsCollectionEventArgs : EventArgs
	{
		private readonly UltraDataRowsCollection rows;

		public InitializeRowsCollectionEventArgs(UltraDataRowsCollection rows)
		{
			this.rows = rows;
		}

		public UltraDataRowsCollection Rows
		{
			get { return rows; }
		}
	}

	public class InitializeDataRowEventArgs : EventArgs
	{
		private readonly UltraDataRow row;

		public InitializeDataRowEventArgs(UltraDataRow row)
		{
			this.row = row;
		}

		public UltraDataRow Row
		{
			get { return row; }
		}
	}

	public class CellDataRequestedEventArgs : EventArgs
	{
		private readonly UltraDataRow row;
		private readonly UltraDataColumn column;

		public CellDataRequestedEventArgs(UltraDataRow row, UltraDataColumn column)
		{
			this.row = row;
			this.column = column;
		}

		public UltraDataRow Row
		{
			get { return row; }
		}

		public UltraDataColumn Column
		{
			get { return column; }
		}

		public object Data { get; set; }
	}

	public class CellDataUpdatedEventArgs : EventArgs
	{
		private readonly UltraDataRow row;
		private readonly UltraDataColumn column;

		public CellDataUpdatedEventArgs(UltraDataRow row, UltraDataColumn column)
		{
			this.row = row;
			this.column = column;
		}

		public UltraDataRow Row
		{
			get { return row; }
		}

		public UltraDataColumn Column
		{
			get { return column; }
		}
	}

	public class RowBeginEditEventArgs : EventArgs
	{
	}

	public class RowCancelEditEventArgs : EventArgs
	{
	}

	public class RowEndEditEventArgs : EventArgs
	{
		private readonly UltraDataRow row;

		public RowEndEditEventArgs(UltraDataRow row)
		{
			this.row = row;
		}

		public UltraDataRow Row
		{
			get { return row; }
		}
	}

	public class RowDeletingEventArgs : CancelEventArgs
	{
		private readonly UltraDataRow row;

		public RowDeletingEventArgs(UltraDataRow row)
		{
			this.row = row;
		}

		public UltraDataRow Row
		{
			get { return row; }
		}
	}
}
