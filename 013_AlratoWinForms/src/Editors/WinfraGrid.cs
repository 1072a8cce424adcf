/*
 * Extends the grid so each row maps to a persistent object through an "ID" cell holding a long,
 * resolved against this grid's Session or, when that is unset, the shared Settings.Session. When
 * bound to a WinfraDataSource, the grid subscribes to its reload and row-refresh events and can be
 * driven by a query navigator: page and result changes replace the source's objects, selection
 * changes move the active row, and row activation writes the selection back. Mouse events carry
 * the hit row, cell and object, and a right click builds a context menu. Ctrl+C/Ctrl+V copy rows
 * through a static clipboard, and edits to a bound DataSet raise Dirty.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DataObjects.NET;
using DataObjects.NET.UI;
using Alrato.Data;
using Alrato.Data.Exceptions;
using Alrato.Data.Query;
using Alrato.WinForms.Data;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;
using DataObject = DataObjects.NET.DataObject;

namespace Alrato.WinForms.Editors
{
	public class WinfraGrid : UltraGrid, IBindableControl, Alrato.WinForms.IDirtyDetection, Alrato.WinForms.IDirtyNeedsPrepare
	{
		#region GridEvents
		/// <summary>
		/// Explicit session for this grid; while it is null, the Session property returns
		/// Settings.Session instead, so a grid can work without its own session.
		/// </summary>
		protected Session _Session;
		/// <summary>
		/// Static, so rows copied with Ctrl+C in one grid can be pasted into any grid instance. It
		/// holds references to the row objects themselves, so a paste reads their cell values as
		/// they are at paste time.
		/// </summary>
		private static UltraGridRow[] s_Clipboard;
		private IQueryNavigator queryNavigator;
		/// <summary>
		/// Column keys that paste leaves untouched, on top of the ID column and read-only columns,
		/// which are always skipped.
		/// </summary>
		private readonly StringCollection m_PasteSkipColumns = new StringCollection();
		private bool _EnableDirtyDetecting = true;
		private bool _EnableDirtyDetectingForChildren = true;
		private bool m_AllowCopyPaste = true;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Session Session
		{
			get
			{
				if (this._Session != null)
				{
					return this._Session;
				}
				else
				{
					return Alrato.WinForms.Settings.Session;
				}
			}
			set
			{
				this._Session = value;
			}
		}

		[DefaultValue(false)]
		public bool AllowCustomProperties { get; set; }






		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IQueryNavigator QueryNavigator
		{
			get
			{

				return this.queryNavigator;
			}
			set
			{
				// Assigning the same navigator again returns early, so its handlers are not
				// subscribed a second time.
				if (this.queryNavigator == value)
				{
					return;
				}

				// Unhook the previous navigator first; otherwise it would keep pushing its pages
				// and selection into this grid.
				if (this.queryNavigator != null)
				{
					this.queryNavigator.CurrentPageIndexChangedAfterCommit -= new EventHandler<Alrato.Data.Query.QueryNavigatorEventArgs>(this.queryNavigator_CurrentPageIndexChanged);
					this.queryNavigator.QueryResultChangedAfterCommit -= new EventHandler<Alrato.Data.Query.QueryNavigatorEventArgs>(this.queryNavigator_QueryResultChanged);
					this.queryNavigator.SelectedObjectChangedAfterCommit -= new EventHandler<Alrato.Data.Query.QueryNavigatorEventArgs>(this.queryNavigator_SelectedObjectChanged);
				}

				this.queryNavigator = value;

				if (this.queryNavigator != null)
				{
					// Precondition: DataSource must already be a WinfraDataSource, so bind the
					// data before assigning the navigator. The DataSource setter enforces the
					// other half of this order by refusing changes while a navigator is set.
					if (!(this.DataSource is Alrato.WinForms.Data.WinfraDataSource))
					{
						throw new InvalidOperationException("QueryNavigator can only be set when the grid is bound to a WinfraDataSource");
					}

					//forces refresh of the grid with the current page
					var ds = (Alrato.WinForms.Data.WinfraDataSource)this.DataSource;
					// Loads the navigator's current page at once, so the grid shows that page
					// before the first page-change event arrives.
					ds.DataObjects = queryNavigator.GetCurrentPageAsQueryResult();

					this.queryNavigator.CurrentPageIndexChangedAfterCommit += new EventHandler<Alrato.Data.Query.QueryNavigatorEventArgs>(this.queryNavigator_CurrentPageIndexChanged);
					this.queryNavigator.QueryResultChangedAfterCommit += new EventHandler<Alrato.Data.Query.QueryNavigatorEventArgs>(this.queryNavigator_QueryResultChanged);
					this.queryNavigator.SelectedObjectChangedAfterCommit += new EventHandler<Alrato.Data.Query.QueryNavigatorEventArgs>(this.queryNavigator_SelectedObjectChanged);

					// Once subscribed, move the active row to whatever the navigator has selected.
					SelectObjectFromQueryNavigator();
				}
			}
		}

		public new object DataSource
		{
			get
			{
				return base.DataSource;
			}
			set
			{
				// The same reference returns early, so the old source is not unhooked and
				// rehooked.
				if (this.DataSource == value)
				{
					return;
				}
				// Order rule: clear QueryNavigator before changing DataSource, because the
				// navigator handlers cast DataSource to WinfraDataSource.
				if (this.QueryNavigator != null)
				{
					throw new InvalidOperationException("DataSource can not be changed as long as the grid has a QueryNavigator");
				}

				// Detach from the old WinfraDataSource and clear its back-reference to this grid
				// before binding the new source.
				var _ds = base.DataSource as Alrato.WinForms.Data.WinfraDataSource;
				if (_ds != null)
				{
					_ds.BeforeReload -= new EventHandler(DataSource_BeforeReload);
					_ds.AfterReload -= new EventHandler(DataSource_AfterReload);
					_ds.RefreshRow -= new EventHandler<RefreshRowEventArgs>(WinfraGrid_RefreshRow);
					_ds.Grid = null;
				}

				base.DataSource = value;

				_ds = value as Alrato.WinForms.Data.WinfraDataSource;
				if (_ds != null)
				{
					_ds.BeforeReload += new EventHandler(DataSource_BeforeReload);
					_ds.AfterReload += new EventHandler(DataSource_AfterReload);
					_ds.RefreshRow += new EventHandler<RefreshRowEventArgs>(WinfraGrid_RefreshRow);
					// The data source keeps a back-reference to this grid.
					_ds.Grid = this;
				}
				// Re-run after every rebind, because dirty hooks are attached to the tables of the
				// DataSet that is bound at that moment.
				SetUpDirtyDetection();
			}
		}

		[ToolboxItem(true)]
		public StringCollection PasteSkipColumns { get { return this.m_PasteSkipColumns; } }
		[DefaultValue(true)] public bool AllowCopyPaste { get { return this.m_AllowCopyPaste; } set { this.m_AllowCopyPaste = value; } }

		public void OnDataBinding(object sender, BindingEventArgs e)
		{
		}

		#region DirtyDetectionEvent

		/// <summary>
		/// Defaults to true
		/// This should be set to false if the control is added in a designer.
		/// If it it is not false, and there is no source for a DataObjectSet, then the control will be marked as dirty,
		/// since it is the datasource that defines dirtyness.
		/// </summary>
		[DefaultValue(true)]
		public bool EnableDirtyDetection
		{
			get
			{
				return _EnableDirtyDetecting;
			}
			set
			{
				_EnableDirtyDetecting = value;
			}
		}

		[DefaultValue(true)]
		public bool EnableDirtyDetectionForChildren
		{
			get
			{
				return _EnableDirtyDetectingForChildren;
			}
			set
			{
				_EnableDirtyDetectingForChildren = value;
			}
		}

		/// <summary>
		/// The explicit add and remove accessors marked Synchronized lock the instance while the
		/// delegate is combined, so concurrent subscriptions do not lose handlers. The same pattern
		/// is used for every event in this class.
		/// </summary>
		private DirtyEventHandler _Dirty;
		public event DirtyEventHandler Dirty
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				_Dirty += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				_Dirty -= value;
			}
		}

		/// <summary>
		/// If all row are readonly in the grid the is no difference in making it into events, and therefore this is optimization.
		/// </summary>
		public void SetUpDirtyDetection()
		{
			// When adding, deleting and updating are all switched off, no row can change, so no
			// table handlers are attached.
			if (this.DisplayLayout.Override.AllowAddNew == AllowAddNew.No
				&& this.DisplayLayout.Override.AllowDelete == DefaultableBoolean.False
				&& this.DisplayLayout.Override.AllowUpdate == DefaultableBoolean.False)
			{
				return;
			}

			// Only a DataSet source is hooked; a WinfraDataSource or any other source raises no
			// Dirty from here. Each call adds the handlers again, so calling it twice for the same
			// DataSet raises Dirty twice per change.
			var dataSet = DataSource as DataSet;
			if (dataSet != null)
			{
				foreach (DataTable table in dataSet.Tables)
				{
					// Both changed and deleted rows go to the same handler, which raises Dirty.
					table.RowChanged += new DataRowChangeEventHandler(DataSet_Changed);
					table.RowDeleted += new DataRowChangeEventHandler(DataSet_Changed);
				}
			}
		}

		#endregion

		#region WinfraContextMenuEvent

		public delegate void MenuEventHandler(object sender, MenuEventArgs e);

		/// <summary>
		/// Passed to WinfraContextMenu handlers. They add items to Menu, and the grid shows the
		/// menu only if at least one item was added.
		/// </summary>
		public class MenuEventArgs : CancelEventArgs
		{
			public readonly UltraGridRow Row;
			public readonly UltraGridCell Cell;
			public readonly DataObject DataObject;
			public readonly ContextMenu Menu;

			public MenuEventArgs(ContextMenu menu, UltraGridRow row, UltraGridCell cell, DataObject dataObject)
			{
				Menu = menu;
				Row = row;
				Cell = cell;
				DataObject = dataObject;
			}
		}

		private MenuEventHandler _WinfraContextMenu;
		public event MenuEventHandler WinfraContextMenu
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				_WinfraContextMenu += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				_WinfraContextMenu -= value;
			}
		}

		#endregion

		#region WinfraMouseUpEvent

		public delegate void WinfraMouseEventHandler(object sender, MouseEventArgs e);

		private WinfraMouseEventHandler _WinfraMouseUp;
		public event WinfraMouseEventHandler WinfraMouseUp
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				_WinfraMouseUp += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				_WinfraMouseUp -= value;
			}
		}

		protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseUp(e);

			// The args are built inside a session transaction, because resolving the row's object
			// reads from the Session.
			MouseEventArgs args = null;

			Utils.ExecTransactionally(Session, () =>
			{
				args = GetMouseEventArgs(new Point(e.X, e.Y), e);
			});

			// WinfraMouseUp subscribers run before the context menu is built and can set Handled
			// to suppress it.
			if (_WinfraMouseUp != null)
			{
				_WinfraMouseUp(this, args);
			}


			if (!args.Handled && e.Button == MouseButtons.Right)
			{
				// A new menu is created for each right click. Handlers fill it, and an empty menu
				// is never shown.
				ContextMenu m = new ContextMenu();

				if (_WinfraContextMenu != null)
				{
					_WinfraContextMenu(this, new MenuEventArgs(m, args.Row, args.Cell, args.DataObject));
				}

				if (m.MenuItems.Count > 0)
				{
					m.Show(this, e.Location);
				}
			}
		}

		#endregion

		public virtual void GetAliasesForColumns()
		{
			// Only the first band is captioned. Each column key is looked up as a property alias
			// of the data source's object type, and BeginUpdate/EndUpdate suspend painting while
			// the captions change.
			if (this.DataSource is Alrato.WinForms.Data.WinfraDataSource)
			{
				this.BeginUpdate();
				var ds = (Alrato.WinForms.Data.WinfraDataSource)this.DataSource;
				foreach (UltraGridColumn uc in this.DisplayLayout.Bands[0].Columns)
				{
					uc.Header.Caption = Alrato.Data.Settings.GetPropertyAlias(ds.WinfraBand.ObjectType, uc.Key);
				}

				this.EndUpdate();
			}
		}

		#region WinfraMouseDownEvent

		private WinfraMouseEventHandler _WinfraMouseDown;
		public event WinfraMouseEventHandler WinfraMouseDown
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				_WinfraMouseDown += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				_WinfraMouseDown -= value;
			}
		}

		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseDown(e);

			// Raised for every button, after the base handling has run.
			var args = GetMouseEventArgs(new Point(e.X, e.Y), e);

			if (_WinfraMouseDown != null)
			{
				_WinfraMouseDown(this, args);
			}
		}

		/// <summary>
		/// Carries the hit row, cell and resolved object alongside the original button, click
		/// count, position and wheel delta. Handled lets WinfraMouseUp subscribers stop the context
		/// menu.
		/// </summary>
		public class MouseEventArgs : System.Windows.Forms.MouseEventArgs
		{
			private readonly DataObject dataObject;
			private readonly UltraGridRow row;
			private readonly UltraGridCell cell;

			public MouseEventArgs(DataObject obj, UltraGridRow row, UltraGridCell cell, System.Windows.Forms.MouseEventArgs e)
				: base(e.Button, e.Clicks, e.X, e.Y, e.Delta)
			{
				this.dataObject = obj;
				this.row = row;
				this.cell = cell;
			}

			public DataObject DataObject
			{
				get
				{
					return this.dataObject;
				}
			}

			public UltraGridRow Row
			{
				get
				{
					return this.row;
				}
			}

			public UltraGridCell Cell
			{
				get
				{
					return this.cell;
				}
			}

			public bool Handled { get; set; }
		}

		public MouseEventArgs GetMouseEventArgs(Point p, System.Windows.Forms.MouseEventArgs e)
		{
			// Hit-tests the point. Row and cell come from the hit element's context and stay null
			// when no element is hit or the element has no such context. The object is resolved
			// through a second hit test in GetDataObjectByPoint.
			UIElement hitElement = this.DisplayLayout.UIElement.ElementFromPoint(p);
			UltraGridRow row = hitElement == null ? null : hitElement.GetContext(typeof(UltraGridRow)) as UltraGridRow;
			UltraGridCell cell = hitElement == null ? null : hitElement.GetContext(typeof(UltraGridCell)) as UltraGridCell;
			return new MouseEventArgs(this.GetDataObjectByPoint(p), row, cell, e);
		}

		public DataObject GetDataObjectByPoint(Point p)
		{
			UIElement hitElement = this.DisplayLayout.UIElement.ElementFromPoint(p);
			UltraGridRow row = hitElement == null ? null : hitElement.GetContext(typeof(UltraGridRow)) as UltraGridRow;

			// Resolves only when the row has an ID cell holding a boxed long and a session exists.
			// A cell holding an int 5 or DBNull therefore returns null instead of throwing.
			if (row != null && row.Cells != null && row.Cells.Exists("ID") && row.Cells["ID"].Value is long && this.Session != null)
			{
				long id = (long)row.Cells["ID"].Value;

				return this.Session[id];
			}
			else
			{
				return null;
			}
		}
		#endregion

		private void queryNavigator_SelectedObjectChanged(object sender, Alrato.Data.Query.QueryNavigatorEventArgs e)
		{
			SelectObjectFromQueryNavigator();
		}

		private void SelectObjectFromQueryNavigator()
		{
			// The equality check, together with the one in the SelectedObject setter, stops a
			// round trip. This method pushes the navigator's choice into the grid, and
			// OnAfterRowActivate pushes the grid's choice back.
			if (this.queryNavigator.SelectedObject != this.SelectedObject)
			{
				this.SelectedObject = this.queryNavigator.SelectedObject;
			}
		}

		private void queryNavigator_QueryResultChanged(object sender, Alrato.Data.Query.QueryNavigatorEventArgs e)
		{
			//forces refresh of the grid with the current page
			var ds = (Alrato.WinForms.Data.WinfraDataSource)this.DataSource;
			// Assigning DataObjects replaces the source's rows with the current page. The cast
			// relies on DataSource still being the WinfraDataSource that was checked when the
			// navigator was set, which the DataSource setter keeps true.
			ds.DataObjects = queryNavigator.GetCurrentPageAsQueryResult();
		}

		private void queryNavigator_CurrentPageIndexChanged(object sender, Alrato.Data.Query.QueryNavigatorEventArgs e)
		{
			//forces refresh of the grid with the current page
			var ds = (Alrato.WinForms.Data.WinfraDataSource)this.DataSource;
			// Same reload as for a changed query result, here after the navigator moves to another
			// page.
			ds.DataObjects = queryNavigator.GetCurrentPageAsQueryResult();
		}

		private void WinfraGrid_RefreshRow(object sender, RefreshRowEventArgs e)
		{
			// Bounds check against the root Rows collection: an index from the data source outside
			// 0..Count-1 is ignored. For example, with Count 10, index 10 does nothing.
			if (this.Rows != null && e.Row.Index >= 0 && e.Row.Index < this.Rows.Count)
			{
				this.Rows[e.Row.Index].Refresh();
			}
		}

		protected override void OnAfterRowActivate()
		{
			// Runs only when a navigator is attached. The active row's object is resolved and
			// handed to the navigator inside a session transaction.
			if (this.queryNavigator != null)
			{
				Utils.ExecTransactionally(Session, () =>
				{
					this.queryNavigator.SelectedObject = this.SelectedObject;
				});
			}
			base.OnAfterRowActivate();
		}

		private void DataSet_Changed(object sender, DataRowChangeEventArgs e)
		{
			// Each row change or delete raises Dirty with IsDirty left at its default of true.
			if (this._Dirty != null)
			{
				this._Dirty(this, new DirtyEventArgs());
			}
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (this.m_AllowCopyPaste)
			{
				// Ctrl+C stores the selected rows in the static clipboard and replaces any earlier
				// copy. With no rows selected nothing is copied and the key passes on unhandled.
				if (e.Control && e.KeyCode == Keys.C && this.Selected.Rows.Count > 0)
				{
					s_Clipboard = new UltraGridRow[this.Selected.Rows.Count];
					this.Selected.Rows.CopyTo(s_Clipboard, 0);
					e.Handled = true;
				}

				// Ctrl+V needs at least one selected row and a clipboard that has been filled.
				if (e.Control && e.KeyCode == Keys.V && this.Selected.Rows.Count > 0)
				{
					if (s_Clipboard != null)
					{
						this.BeginUpdate();
						try
						{
							foreach (UltraGridRow row in s_Clipboard)
							{
								// Pasting goes only into an add-new row. Each clipboard row fills
								// the active row, then AddNew is called on its band, and the loop
								// stops as soon as the active row is no longer an add row.
								if (!this.ActiveRow.IsAddRow)
								{
									break;
								}

								foreach (UltraGridCell cell in row.Cells)
								{
									// Cells are copied by column key. The ID column is skipped so
									// the new row keeps its own identity, and keys missing from
									// the target row, keys in PasteSkipColumns and read-only
									// columns are also skipped.
									if (cell.Column.Key != "ID"
										&& this.ActiveRow.Cells.Exists(cell.Column.Key)
										&& !this.m_PasteSkipColumns.Contains(cell.Column.Key)
										&& !cell.Column.IsReadOnly)
									{
										this.ActiveRow.Cells[cell.Column.Key].Value = cell.Value;
									}
								}

								this.ActiveRow.Band.AddNew();
							}
						}
						catch (Exception ex)
						{
							// Any failure is reported through Settings.GeneralError instead of
							// propagating, and the finally block still ends the update.
							Settings.InvokeGeneralError(this, new ExceptionEventArgs(ex));
						}
						finally
						{
							this.EndUpdate();
						}

						e.Handled = true;
					}
				}
			}

			// Base handling runs even when Handled was set above.
			base.OnKeyDown(e);
		}

		private void DataSource_BeforeReload(object sender, System.EventArgs e)
		{
			// Painting is suspended between the data source's BeforeReload and AfterReload, so
			// each BeforeReload needs a matching AfterReload or the grid stays frozen.
			this.BeginUpdate();
		}

		private void DataSource_AfterReload(object sender, System.EventArgs e)
		{
			this.EndUpdate();
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public QueryResult SelectedObjects
		{
			get
			{
				// Builds a new QueryResult on each call. Without a session it returns null, and
				// when band 0 has no ID column it returns an empty result.
				if (this.Session == null)
					return null;

				var obj = new QueryResult(this.Session);

				if (this.DisplayLayout.Bands[0].Columns.Exists("ID"))
				{
					//Add selected rows
					if (this.Selected != null && this.Selected.Rows != null)
					{
						foreach (UltraGridRow row in this.Selected.Rows)
						{
							if (row != null && row.Cells != null)
							{
								//Tilføj også rækker der bliver et dataobjekt
								var val = row.Cells["ID"].Value;
								// Rows whose ID is not a long are left out, so only rows that
								// resolve to a persistent object count.
								if (val is long)
								{
									var id = (long)val;
									var dobj = this.Session[id];
									obj.Add(dobj);
								}
							}
						}
					}

					//Add the active row if nothing else is selected
					var activeObj = this.SelectedObject;
					// The active row is used only when no selected row resolved, for example after
					// a row was activated without being selected.
					if (obj.Count == 0 && activeObj != null)
					{
						//Tilføj også rækker der bliver et dataobjekt
						obj.Add(activeObj);
					}
				}

				return obj;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DataObject SelectedObject
		{
			get
			{
				// Any exception while reading the active row, such as a missing ID cell, yields
				// null instead of propagating.
				try
				{
					if (this.ActiveRow != null &&
						this.DisplayLayout.Bands[0].Columns.Exists("ID") && //Er der et hidden ID column
						this.Session != null && //Mangler der en session
						this.ActiveRow.Cells["ID"].Value is long) //Er det en række indeholder en række
					{
						return this.Session[(long)this.ActiveRow.Cells["ID"].Value];
					}
					return null;
				}
				catch (Exception)
				{
					return null;
				}
			}
			set
			{
				try
				{
					// Equal objects return early. Otherwise, null or an object with ID 0 clears
					// the active row.
					if (this.SelectedObject == value)
						return;

					//Resets selected objects
					if (value == null || value.ID == 0)
					{
						//Ingen objekt 
						this.ActiveRow = null;
					}
					else if (this.DataSource is Alrato.WinForms.Data.WinfraDataSource)
					{
						//Det gøres ved at finde den fra DataSourcet, da det er den der har det korrekte hierarki
						var ds = (Alrato.WinForms.Data.WinfraDataSource)this.DataSource;
						// With a WinfraDataSource, the row is found in the source's own rows and
						// mapped to a grid row by its list index. When it is not found, ActiveRow
						// becomes null.
						var row = ds.GetDataRowByObjectId(value.ID, ds.Rows);
						this.ActiveRow = row == null ? null : this.Rows.GetRowWithListIndex(row.Index);
					}
					else
					{
						//Ellers prøver vi at fin den med det korrekte ID
						foreach (UltraGridRow row in this.Rows)
						{
							// Fallback search over the root rows only. Object.Equals compares the
							// boxed cell value with the long ID, so a cell holding an int with the
							// same number does not match. When nothing matches, the previous
							// active row stays.
							if (Object.Equals(row.Cells["ID"].Value, value.ID))
							{
								this.ActiveRow = row;
								break;
							}
						}
					}

					//clearer selected objects, for at prevent afvigelsen mellem selected and selectedObject
					this.Selected.Rows.Clear();
					// Selection is reduced to the active row, so SelectedObjects and
					// SelectedObject agree afterwards.
					if (this.ActiveRow != null)
					{
						this.ActiveRow.Selected = true;
					}
				}
				catch { }
			}
		}
		#endregion
	}
}
