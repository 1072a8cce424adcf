/*
 * Feeds an Infragistics UltraDataSource from DataObjects.NET objects without copying them into
 * rows. Each band keeps lists of object IDs, each rows collection gets its row count from the
 * length of the matching list, and cell values are read on demand by row index through reflection,
 * then held in a per-row cache. The root ID list comes from SelectCommand, filtered by read
 * permission, or from the DataObjects property. Child lists are read lazily from the parent
 * object's collection property named by the band's ParentField and are keyed by the parent ID.
 * Rebuild links grid bands and columns to the WinfraBand tree, and every band lookup depends on
 * that link. Edits are written back inside transactions, and the AfterChanges subscription keeps
 * IDs, rows and cache in step with changes made elsewhere.
 */
using System;
using System.Data;
using System.Reflection;
using System.ComponentModel;
using System.Collections.Generic;

using Infragistics.Shared;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinDataSource;

using DataObjects.NET;
using DataObjects.NET.Querying;
using DataObjects.NET.Attributes;
using DataObjects.NET.ObjectModel;

using Alrato.Data;
using Alrato.Data.Services;
using Alrato.Data.Entities;
using Type = System.Type;
using Query = DataObjects.NET.Query;

namespace Alrato.WinForms.Data {
	[Designer(typeof(WinfraDataSourceDesigner))]
	public class WinfraDataSource : UltraDataSource {

		/// <summary>
		/// Field names that start with this prefix are not looked up by reflection. Their name,
		/// value and update are handled by the ResolveCustomFieldName, ResolveCustomFieldValue and
		/// UpdateCustomFieldValue events.
		/// </summary>
		private const string customColumnPrefix = "custom#";

		/// <summary>
		/// Root of the band configuration tree. Its cachedIdLists uses key 0 for the root list, and
		/// child bands key their lists by the parent object's ID.
		/// </summary>
		protected WinfraBand winfraBand;

		private readonly DataCache cache = new DataCache();

		/// <summary>
		/// Maps an object ID to the grid row currently showing it. Because rows are positional,
		/// this map must be corrected whenever IDs shift inside a list, as the delete branch of
		/// EventService_AfterChanges does.
		/// </summary>
		private Dictionary<long,UltraDataRow> RowsPrObjectID = new Dictionary<long,UltraDataRow>();

		/// <summary>
		/// Default true. Automatic change events are then skipped in EventService_AfterChanges, but
		/// Delete changes are handled regardless.
		/// </summary>
		private bool ignoreAutoEvents = true;

		[DefaultValue(true)]
		public bool IgnoreAutoEvents { 
			get {return ignoreAutoEvents;}
			set { ignoreAutoEvents = value; }
		}

		#region ChangeEvents
		public event EventHandler<RefreshRowEventArgs> RefreshRow;
		/// <summary>
		/// Syncs the grid with committed changes. An updated object gets its cached values dropped
		/// and RefreshRow raised. A deleted object is taken out of its ID list and the rows behind
		/// it are shifted. A created object that has no row yet is appended to the root list if the
		/// select query matches it.
		/// </summary>
		void EventService_AfterChanges(BatchEventsArgs e) {
			Session session = Session;
			foreach (ChangeEventArgs change in e.Events) {
				// A change is processed when auto events are not ignored, when it is not an auto
				// event, or when it is a delete.
				if (!ignoreAutoEvents || !change.IsAutoEvent || change.ChangeType == ChangeType.Delete) {
					if (RowsPrObjectID.ContainsKey(change.DataObjectID)) {
						UltraDataRow row = RowsPrObjectID[change.DataObjectID];
						if (change.ChangeType == ChangeType.Delete) {
							WinfraBand removedBand = GetWinfraBandByBand(row.Band);
							// The ID list is looked up through the row's parent, so a delete in a
							// child band edits that parent's list.
							List<long> list = GetCachedIdList(row.ParentRow, row.ParentCollection, removedBand);
							if (list != null && list.Contains(change.DataObjectID)) {
								int removedIndex = list.IndexOf(change.DataObjectID);
								list.Remove(change.DataObjectID);
								RowsPrObjectID.Remove(change.DataObjectID);
								// After removal, each ID from the removed position onward now sits
								// one index lower. For example, list [5,7,9] with 7 deleted
								// becomes [5,9], and ID 9 is remapped to the row at index 1.
								for (int i = removedIndex; i < list.Count; i++)
									RowsPrObjectID[list[i]] = row.ParentCollection[i];
								row.ParentCollection.SetCount(list.Count);
								
								// The whole cache is cleared because every cached row behind the
								// removed index now stands for a different object.
								cache.Clear();
								row.ParentCollection.ResetCachedValues();
								
							}
						} else {
							cache.Remove(row);
							if (RefreshRow != null)
								RefreshRow(this, new RefreshRowEventArgs(row));
						}
					} else if(change.ChangeType == ChangeType.Create) {
						// New objects are considered only for the root list, and only when the
						// select command has a {0} slot for an extra condition.
						if (winfraBand.cachedIdLists.ContainsKey(0) && !string.IsNullOrEmpty(selectCommand) && selectCommand.Contains("{0}")) {
							if (change.DataObjectType.SourceType == winfraBand.ObjectType || change.DataObjectType.SourceType.IsSubclassOf(winfraBand.ObjectType)) {
								if (winfraBand.cachedIdLists.ContainsKey(0)) {
									Session.TransactionalOperation handler = null;
									if (handler == null) {
										handler = delegate() {
											// Test if the data is in query
											Query query = session.CreateQuery(string.Format(selectCommand, "AND {ID} = " + change.DataObjectID));
											if (query.ExecuteCount() == 1) {
												winfraBand.cachedIdLists[0].Add(change.DataObjectID);
												Rows.SetCount(winfraBand.cachedIdLists[0].Count);
											}
										};

									}

									// Runs the membership test and the append inside a transaction
									// on the shared session.
									ExecTransactionally(handler);
								}
							}
						}
						
					}
				}
			}
		}
		#endregion

		#region Bands
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public WinfraBand WinfraBand {
			// The band tree is edited through the designer as content, not replaced.
			get { return winfraBand; }
		}
		#endregion
		
		/// <summary>
		/// The root band is created here. The change subscription is skipped in design mode, so the
		/// designer never reacts to data changes.
		/// </summary>
		public WinfraDataSource() {
			winfraBand = new WinfraBand(this);
			if (!DesignMode)
				EventService.AfterChanges += EventService_AfterChanges;

		}

		#region Ddata loading

		/// <summary>
		/// The getter returns the composed command including any sort clause. The setter stores
		/// only the query part, then recomposes and reloads.
		/// </summary>
		public string SelectCommand {
			get { return selectCommand; }
			set {
				selectCommandQuery = value;
				OnSelectCommandChanged();
			}
		}
		string selectCommandQuery;
		string selectCommandSorting;
		private string selectCommand;

		/// <summary>
		/// Joins the query part with the sort clause chosen in BeforeSortChange. Braces in the
		/// stored text pass through string.Format later, so literal query braces must be doubled.
		/// </summary>
		private void OnSelectCommandChanged() {
			// if no select command should there be no loading of objects
			if (string.IsNullOrEmpty(selectCommandQuery)) {
				selectCommand = null;
			} else {
				selectCommand = selectCommandQuery + (string.IsNullOrEmpty(selectCommandSorting) ? string.Empty : " Order By " + selectCommandSorting);
			}
			
			Reload();
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public QueryResult DataObjects {
			get {
				if (!WinfraBand.cachedIdLists.ContainsKey(0))
					return null;
				return new QueryResult(Session, WinfraBand.cachedIdLists[0].ToArray());
			}
			set {
				WinfraBand.cachedIdLists.Clear();
				if (value != null)
					WinfraBand.cachedIdLists.Add(0, new List<long>(value.GetIDs()));
				Reload();
			}
		}
		#endregion



		public bool IsSavingData {
			get { return isSavingData; }
		}
		bool isSavingData = false;

		private Dictionary<UltraDataBand, WinfraBand> bandMapping = new Dictionary<UltraDataBand, WinfraBand>();

		/// <summary>
		/// Builds the band map from the WinfraBand tree on first use, after each clear in Rebuild,
		/// and returns null for a grid band with no configured counterpart.
		/// </summary>
		protected WinfraBand GetWinfraBandByBand(UltraDataBand band) {
			if (bandMapping.Count == 0) {
				AddBandMapping(WinfraBand);
			}
			if (!bandMapping.ContainsKey(band))
				return null;
			return bandMapping[band];
		}
		/// <summary>
		/// Add mapping between the ultra data bands and a winfra band with its child bands
		/// </summary>
		/// <param name="wband"></param>
		private void AddBandMapping(WinfraBand wband) {
			// Bands that Rebuild has not yet linked to a grid band have no UltraDataBand and are
			// left out of the map.
			if (wband.UltraDataBand != null)
				bandMapping.Add(wband.UltraDataBand, wband);
			foreach (WinfraBand childBand in wband.ChildBands)
				AddBandMapping(childBand);
		}

		#region Rebuild
		public event EventHandler AfterRebuild;
		public event EventHandler BeforeRebuild;

		/// <summary>
		/// The map is cleared before so it reflects the current band links, and again after so the
		/// next lookup sees the links Rebuild just set. AfterRebuild fires even if rebuilding
		/// throws.
		/// </summary>
		public void Rebuild() {
			if (BeforeRebuild != null) BeforeRebuild(this, EventArgs.Empty);
			try {
				bandMapping.Clear();
				Rebuild(Band, WinfraBand);
				bandMapping.Clear();
			} finally {
				if (AfterRebuild != null) AfterRebuild(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Brings one grid band in line with one WinfraBand and then recurses into child bands. It
		/// drops child bands and columns that are no longer configured and creates or retypes the
		/// columns for configured fields.
		/// </summary>
		protected void Rebuild(UltraDataBand band, WinfraBand doband) {
			// Remove unused bands
			foreach (UltraDataBand ultraBand in new System.Collections.ArrayList(band.ChildBands)) {
				WinfraBand winBand = GetWinfraBandByBand(ultraBand);
				if (winBand == null || !doband.ChildBands.Contains(winBand))
					band.ChildBands.Remove(ultraBand);
			}

			doband.UltraDataBand = band;
			// The root grid band key is ParentField if set, else the object type name, else
			// "UnknownType".
			if (doband == WinfraBand) {
				if (!string.IsNullOrEmpty(doband.ParentField))
					band.Key = doband.ParentField;
				else
					band.Key = doband.ObjectType == null ? "UnknownType" : doband.ObjectType.Name;
			}

			// Create columns
			List<UltraDataColumn> columns = new List<UltraDataColumn>();
			bool readOnly;
			string columnAlias;
			string queryText;

			// IF autogenerate create type properties
			if (doband.AllFields && doband.ObjectType != null) {
				// With AllFields, every public property of the object type gets a column named
				// after the property.
				foreach (PropertyInfo pi in doband.ObjectType.GetProperties()) {
					if (!band.Columns.Exists(pi.Name))
						band.Columns.Add(pi.Name, pi.PropertyType);
					else
						band.Columns[pi.Name].DataType = pi.PropertyType;
					columns.Add(band.Columns[pi.Name]);
				}
			}

			// Requested fields
			foreach (string requestedFieldName in doband.Fields) {
				// Dotted paths are resolved segment by segment. The column key is the joined
				// segment names, and the column type is the last segment's type.
				Type propertyType = ResolveFieldNameDeep(doband, requestedFieldName, out columnAlias, out readOnly, out queryText);
				if (!band.Columns.Exists(columnAlias))
					band.Columns.Add(columnAlias, propertyType);
				else
					band.Columns[columnAlias].DataType = propertyType;
				
				columns.Add(band.Columns[columnAlias]);
				band.Columns[columnAlias].ReadOnly = readOnly ? DefaultableBoolean.True : DefaultableBoolean.Default;
				// The Tag keeps the original field spec. GetValueInternal and SaveRowToObject use
				// it to find the value path, and the key alone is not enough for that.
				band.Columns[columnAlias].Tag = requestedFieldName;
			}

			// Remove unused columns
			foreach (UltraDataColumn col in new System.Collections.ArrayList(band.Columns))
				if (!columns.Contains(col))
					band.Columns.Remove(col);

			// Recurce on child bands
			foreach (WinfraBand childBand in doband.ChildBands) {
				// Each child grid band is keyed by the collection property that holds the child
				// objects.
				UltraDataBand ultraBand = band.ChildBands.Add(childBand.ParentField);
				Rebuild(ultraBand, childBand);
			}
		}

		/// <summary>
		/// Walks a field path through the object model. Each segment's property type becomes the
		/// type used to resolve the next segment. The query text becomes null, and stays null, as
		/// soon as one segment has no query equivalent, so BeforeSortChange treats the path as not
		/// sortable.
		/// </summary>
		public Type ResolveFieldNameDeep(WinfraBand doband, string requestedFieldName, out string columnKey, out bool readOnly, out string queryText) {
			queryText = string.Empty;
			columnKey = "";
			readOnly = false;
			Type objectType = doband.ObjectType;
			foreach (string fieldName in ResolveColumnProperties(requestedFieldName)) {
				string qText;
				string columnPart;
				ResolveFieldName(fieldName, objectType, out columnPart, out objectType, out readOnly, out qText);
				columnKey += (columnKey.Length > 0 ? "." : "") + columnPart;
				if (qText == null)
					queryText = null;
				if (queryText != null)
					queryText += (queryText.Length > 0 ? "." : string.Empty) + qText;
			}
			return objectType;
		}
		/// <summary>
		/// Splits a field spec into path segments and moves any "Type:" prefix onto the last
		/// segment. For example, "System.String:Owner.Name" gives ["Owner", "System.String:Name"],
		/// and "Owner.Name" gives ["Owner", "Name"].
		/// </summary>
		private static List<string> ResolveColumnProperties(string column) {
			List<string> list = new List<string>();
			string[] classColumnSplit = column.Split(':');
			if (classColumnSplit.Length > 1) {
				string[] columns = classColumnSplit[1].Split('.');
				for (int i = 0; i + 1 < columns.Length; i++)
					list.Add(columns[i]);
				list.Add(classColumnSplit[0] + ":" + columns[columns.Length - 1]);
			} else
				list.AddRange(classColumnSplit[0].Split('.'));
			return list;
		}

		public event EventHandler<CustomFieldNameEventArgs> ResolveCustomFieldName;
		public event EventHandler<CustomFieldValueEventArgs> ResolveCustomFieldValue;
		public event EventHandler<CustomFieldUpdateValueEventArgs> UpdateCustomFieldValue;
		/// <summary>
		/// Resolves one path segment in one of three forms: "Name()" for a parameterless method,
		/// "custom#Name" for an event-resolved field, or a property name. A "Type:" prefix fixes
		/// the result type.
		/// </summary>
		private void ResolveFieldName(string requestedFieldName, Type objectType, out string columnKey, out Type propertyType, out bool readOnly, out string queryText) {
			columnKey = requestedFieldName;
			propertyType = typeof(object);
			queryText = null;
			readOnly = false;
			
			// ClassName:PropertyName
			if (requestedFieldName.IndexOf(':') > 0) {
				columnKey = requestedFieldName.Split(':')[1];
				// The type is found by name with Type.GetType. When this yields null, the
				// property's own type is used further down.
				propertyType = Type.GetType(requestedFieldName.Split(':')[0]);
			}
			if (columnKey.EndsWith("()")) {
				// Method
				if (objectType != null) {
					MethodInfo mi = objectType.GetMethod(columnKey.Substring(0, columnKey.Length - 2));
					if (mi == null)
						throw new Exception("Method " + columnKey + " does not exist in type " + objectType.FullName + ".");
					propertyType = mi.ReturnType;
					// Method columns cannot be written back, and they are sortable only if they
					// carry OrderByFields.
					readOnly = true;
					// OrderBy
					object[] attributes = mi.GetCustomAttributes(typeof(OrderByFieldsAttribute), true);
					if (attributes.Length > 0) {
						OrderByFieldsAttribute attribute = (OrderByFieldsAttribute)attributes[0];
						// The method's order fields are joined with "}},{{"; the sort clause adds the
						// outer braces, giving a query sort list such as "{A},{B}" once formatted.
						queryText = Utils.JoinObject(attribute.Fields, "}},{{", "ID");
					}
				}
			} else if (columnKey.StartsWith(customColumnPrefix)) {
				// Custom
				columnKey = columnKey.Substring(customColumnPrefix.Length);
				if (ResolveCustomFieldName != null) {
					CustomFieldNameEventArgs e = new CustomFieldNameEventArgs(Session, columnKey);
					ResolveCustomFieldName(this, e);
					columnKey = e.ColumnKey;
					propertyType = e.PropertyType;
					readOnly = e.ReadOnly;
					// When a handler answers, its result is final and no reflection lookup
					// happens. Without a handler, the stripped name is kept with type object and
					// no query text.
					return;
				}
			} else {
				// Default
				if (objectType != null) {
					PropertyInfo pi = objectType.GetProperty(columnKey);
					// Test for interface 
					if (pi == null && objectType.IsInterface) {
						foreach (Type iType2 in objectType.GetInterfaces()) {
							PropertyInfo pi2 = iType2.GetProperty(columnKey);
							if (pi2 != null) {
								pi = pi2;
								break;
							}
						}
					}
					if (pi != null) {
						readOnly = !pi.CanWrite;
						if (requestedFieldName.IndexOf(':') <= 0 || propertyType == null)
							propertyType = pi.PropertyType;
						// OrderBy
						object[] attributes = pi.GetCustomAttributes(typeof(OrderByFieldsAttribute), true);
						if (attributes.Length > 0) {
							OrderByFieldsAttribute attribute = (OrderByFieldsAttribute)attributes[0];
							// Only the first OrderBy field is used for a property. This differs
							// from methods, where all listed fields are joined.
							queryText = attribute.Fields[0];
						} else {
							// Persistent
							if (!pi.IsDefined(typeof(NotPersistentAttribute), true))
								queryText = pi.Name;
						}
					}
				}
			}

		}
		#endregion

		/// <summary>
		/// Appends an object to the root list and extends the row count by one. It does nothing if
		/// no root list exists or the ID is already present.
		/// </summary>
		public void AddObject(DataObject obj) {
			if (!winfraBand.cachedIdLists.ContainsKey(0))
				return;
			ExecTransactionally(delegate() {
			List<long> ids = winfraBand.cachedIdLists[0]; // Get ids for rows
			if (!ids.Contains(obj.ID)) {
				ids.Add(obj.ID);
				Rows.SetCount(ids.Count);
			}
			});
		}

		/// <summary>
		/// Removes an object from the root list and shrinks the row count. It does nothing if the
		/// list is missing or lacks the ID.
		/// </summary>
		public void RemoveObject(DataObject obj) {
			
			if (!winfraBand.cachedIdLists.ContainsKey(0))
				return;
			ExecTransactionally(delegate() {
			List<long> ids = winfraBand.cachedIdLists[0]; // Get ids for rows
			if (ids.Contains(obj.ID)) {
				ids.Remove(obj.ID);
				Rows.SetCount(ids.Count);
			}
			});
		}

		public event EventHandler BeforeReload;
		public event EventHandler AfterReload;

		/// <summary>
		/// Clears all rows, mappings and child ID lists, then refills the root list from the select
		/// command if one is set. Without a select command, the existing root list is kept, so a
		/// list set through DataObjects survives a reload.
		/// </summary>
		public void Reload() {
			Session.TransactionalOperation handler = null;
			
				Session session = Session;
				// The flag makes OnRowDeleting skip these removals, so clearing the grid does not
				// delete objects from storage.
				isClearing = true;
				try {
					Rows.Clear();
				} finally {
					isClearing = false;
				}
				if (BeforeReload != null)
					BeforeReload(this, EventArgs.Empty);

				RowsPrObjectID.Clear();
				
				foreach (WinfraBand childBand in WinfraBand.ChildBands){
					ReloadWinfraBand(childBand);
					
				}
				if (session != null) {
					if (handler == null) {
						handler = delegate {
							if (!string.IsNullOrEmpty(selectCommand)) {
								WinfraBand.cachedIdLists.Clear();
								// The {0} slot is filled with an empty string, so a full load has
								// no extra condition.
								QueryResult dataObject = session.CreateQuery(string.Format(selectCommand, "")).Execute();
								QueryResult dataObjectVal = ServiceShortcuts.GetFilterService(session).FilterByPermission(dataObject, global::DataObjects.NET.Security.Permissions.ReadPermission.Value);
								WinfraBand.cachedIdLists.Add(0, new List<long>(dataObjectVal.GetIDs()));

							}
							if (winfraBand.cachedIdLists.ContainsKey(0) && winfraBand.cachedIdLists[0] != null) {
								Rows.SetCount(WinfraBand.cachedIdLists[0].Count);
								// Fetches all root objects in one call so later per-cell lookups
								// by ID find them already loaded.
								session.Preload(winfraBand.cachedIdLists[0]); // Preload the objects
							} else {
								Rows.SetCount(0);
							}
						};
					}
					ExecTransactionally(handler);
				}
			
			// AfterReload fires even when there is no session and nothing was loaded.
			if (AfterReload != null)
				AfterReload(this, EventArgs.Empty);
		}

		/// <summary>
		/// Drops every cached child ID list in the subtree, so GetCachedIdList re-reads each
		/// collection when its rows are next shown.
		/// </summary>
		protected static void ReloadWinfraBand(WinfraBand band) {
			// Clear data
			band.cachedIdLists.Clear();
			// Do childbands
			foreach (WinfraBand childBand in band.ChildBands)
				ReloadWinfraBand(childBand);
		}

		#region Data Functions
		protected override void OnInitializeRowsCollection(InitializeRowsCollectionEventArgs e) {
			if (GetWinfraBandByBand(e.Rows.Band) != null) {
				// Called for the side effect: a child list read for the first time sets the
				// collection's row count.
				GetCachedIdList(e.Rows.ParentRow, e.Rows, GetWinfraBandByBand(e.Rows.Band));
			}
			base.OnInitializeRowsCollection(e);
		}

		protected override void OnInitializeDataRow(InitializeDataRowEventArgs e) {
			WinfraBand band = GetWinfraBandByBand(e.Row.Band);
			List<long> ids = GetCachedIdList(e.Row.ParentRow, e.Row.ParentCollection, band);
			long id = GetObjectIDByRow(e.Row, ids);
			if (id > 0) {
				// Replaces any earlier row for the same ID, so the map points at the most recently
				// set-up row.
				RowsPrObjectID.Remove(id);
				RowsPrObjectID.Add(id, e.Row);
			}

			base.OnInitializeDataRow(e);
		}

		protected override void OnCellDataRequested(CellDataRequestedEventArgs e) {
			// Rows visible in the grid are cached together with the requested row, which batches
			// loading into one transaction instead of one per cell.
			IList<UltraDataRow> rows = GetVisibleDataRows(e.Row.ParentCollection);
			if (!rows.Contains(e.Row))
				rows.Add(e.Row);

			cache.EnsureRowsAreCached(rows, GetValueInternal);
			e.Data = cache.GetCachedValue(e.Row, e.Column, GetValueInternal);
			base.OnCellDataRequested(e);
		}

		/// <summary>
		/// Each visible grid row's list index is looked up in the requested row's collection.
		/// Indexes outside that collection are skipped, and without a grid the list stays empty.
		/// </summary>
		private IList<UltraDataRow> GetVisibleDataRows(UltraDataRowsCollection parentCollection) {
			List<UltraDataRow> rows = new List<UltraDataRow>(16);
			if (grid != null) {
				foreach (RowScrollRegion region in grid.DisplayLayout.RowScrollRegions) {
					foreach (VisibleRow row in region.VisibleRows) {
						int index = row.Row.ListIndex;
						if (index >= 0 && parentCollection.Count > index)
							rows.Add(parentCollection[index]);
					}
				}
			}
			return rows;
		}

		/// <summary>
		/// The "ID" column returns the row's ID without loading the object. Other columns load the
		/// object and follow the column Tag path segment by segment, returning null as soon as a
		/// segment yields null.
		/// </summary>
		private object GetValueInternal(UltraDataRow row, UltraDataColumn column) {
			WinfraBand band = GetWinfraBandByBand(row.Band);
			List<long> ids = GetCachedIdList(row.ParentRow, row.ParentCollection, band);
			long id = GetObjectIDByRow(row, ids);
			if (column.Key == "ID")
				return id;
			else {
				object returnValue = null;
				ExecTransactionally(delegate() {
					returnValue = Session[id];
					foreach (string fieldName in ResolveColumnProperties((string)column.Tag)) {
						if (returnValue == null)
							break;
						returnValue = GetFieldValue(returnValue, fieldName);
					}
				});
				return returnValue;
			}
		}

		private object GetFieldValue(object obj, string fieldName) {
			Type ct = null;
			// Look for type in field name
			if (fieldName.Contains(":")) {
				ct = Type.GetType(fieldName.Split(':')[0]);
				fieldName = fieldName.Split(':')[1];
			}
			if (fieldName.StartsWith(customColumnPrefix)) {
				// Custom
				if (ResolveCustomFieldValue != null) {
					CustomFieldValueEventArgs e = new CustomFieldValueEventArgs(obj, fieldName.Substring(customColumnPrefix.Length));
					ResolveCustomFieldValue(this, e);
					return e.Value;
				}
			} else if (fieldName.EndsWith("()")) {
				// Method
				MethodInfo mi = obj.GetType().GetMethod(fieldName.Substring(0, fieldName.Length - 2));
				// The method is called with no arguments on the runtime type of the object, not
				// the band's declared type.
				return mi.Invoke(obj, new object[] { });
			}
			// Default
			object returnValue = GetPropertyValue(fieldName, obj);
			if (ct != null) {
				return TypedData.ConvertValue(returnValue, ct);
			}
			return returnValue;
		}

		/// <summary>
		/// Tries a CLR property first, then a DataObjects.NET field of that name, and returns null
		/// if neither exists.
		/// </summary>
		private static object GetPropertyValue(string fieldName, object obj) {
			if (obj.GetType().GetProperty(fieldName) != null) {
				return obj.GetType().GetProperty(fieldName).GetValue(obj, null);
			}
			if (obj is DataObject && ((DataObject)obj).Type.Fields[fieldName] != null) {
				return ((DataObject)obj).GetProperty(fieldName);
			}
			return null;
		}
		#endregion

		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
			
			// Removes the subscription added by the constructor.
			EventService.AfterChanges -= EventService_AfterChanges;
		}
		#region Update Functions
		/// <summary>
		/// Records which columns the user touched, so SaveRowToObject writes only those and leaves
		/// other fields alone.
		/// </summary>
		protected override void OnCellDataUpdated(CellDataUpdatedEventArgs e) {
			if (!changedColumns.Contains(e.Column))
				changedColumns.Add(e.Column);
			base.OnCellDataUpdated(e);
		}

		private readonly List<UltraDataColumn> changedColumns = new List<UltraDataColumn>();

		protected override void OnRowBeginEdit(RowBeginEditEventArgs e) {
			changedColumns.Clear();
			base.OnRowBeginEdit(e);
		}
		protected override void OnRowCancelEdit(RowCancelEditEventArgs e) {
			changedColumns.Clear();
			base.OnRowCancelEdit(e);
		}



		/// <summary>
		/// Writes the edited row back. A row with an existing object is saved to it. A row whose
		/// index equals the ID count is the row just appended past the known IDs and creates a new
		/// object; for example, with 3 IDs the new row has index 3. With no ID list for the row,
		/// the method returns before the base handler runs.
		/// </summary>
		protected override void OnRowEndEdit(RowEndEditEventArgs e) {
			if (!ReadOnly) {
				Session session = edit_session;
				isSavingData = true;

				try {
					// Create new dataobject if requested
					WinfraBand band = GetWinfraBandByBand(e.Row.Band);
					List<long> cachedIdList = GetCachedIdList(e.Row.ParentRow, e.Row.ParentCollection, band);
					if (cachedIdList == null)
						return;

					DataObject obj = session[GetObjectIDByRow(e.Row, cachedIdList)];

					if(obj!=null){
						TransactionController trans = session.CreateTransactionController(TransactionMode.AutoCommitOnDispose);
						try {
							SaveRowToObject(e, band, obj);

							trans.Commit();
						} catch {
							trans.Rollback();
							// Dropping the cached values makes the row show the stored object
							// again after a failed save.
							cache.Remove(e.Row);
							throw;
						}
					}else if (e.Row.Index == cachedIdList.Count) {
							TransactionController trans = session.CreateTransactionController(TransactionMode.TransactionRequired);
						try {
							// A CreateDataObject handler may supply the object. Otherwise the
							// band's object type is created.
							CreateDataObjectArgs args = new CreateDataObjectArgs(band.ObjectType, e.Row, session);
							InvokeCreateDataObjectEvent(args);
							if (args.DataObject != null)
								obj = args.DataObject;
							else {
								obj = session.CreateObject(band.ObjectType);
								// Add to parent collection if any (does not work automatically due to preload)
								if (e.Row.ParentRow != null) {
									DataObject parentObj = session[GetObjectIDByRow(e.Row.ParentRow)];
									DataObjectCollection col = (DataObjectCollection)parentObj.GetProperty(band.ParentField);
									col.Add(obj);

								}
							}

							// The row is registered before the object is saved, so change events
							// raised by the save find the row.
							RowsPrObjectID.Add(obj.ID, e.Row);
							ServiceShortcuts.GetEventService(session).CreatedEvent(obj);

							SaveRowToObject(e, band, obj);

							trans.Commit();
						} catch {
							trans.Rollback();
							cache.Remove(e.Row);
							throw;
						}
						// The ID is appended only after commit, so a failed creation leaves the
						// list and row count unchanged.
						cachedIdList.Add(obj.ID);
						e.Row.ParentCollection.SetCount(cachedIdList.Count);
					}

					// Not reached on failure, so the touched columns remain recorded for a retry.
					changedColumns.Clear();
				} finally {
					isSavingData = false;
				}
			}
			base.OnRowEndEdit(e);
		}

		/// <summary>
		/// For each touched column, the last part of its Tag after any "Type:" prefix names the
		/// field. Persistent fields are set through the object, using a null substitution where the
		/// field is not nullable. Other writable CLR properties are set by reflection. Custom
		/// fields go to UpdateCustomFieldValue. ChangedEvent is raised once at the end.
		/// </summary>
		private void SaveRowToObject(RowEndEditEventArgs e, WinfraBand doband, DataObject obj) {
			try {
				Session session = obj.Session;
				foreach (UltraDataColumn column in changedColumns) {
					string[] classSplit = ((string)column.Tag).Split(':');
					string fieldName = classSplit[classSplit.Length - 1];
					object value = e.Row.GetCellValue(column.Key, true);
					if (value == DBNull.Value) value = null; // Convert DBNull to null
					// Custom field
					if (fieldName.StartsWith(customColumnPrefix)) {
						if (UpdateCustomFieldValue != null) {
							UpdateCustomFieldValue(this, new CustomFieldUpdateValueEventArgs(obj, fieldName.Substring(customColumnPrefix.Length), value));
						}
					} else {
						Field fi = session.Types[doband.ObjectType].Fields[fieldName];
						// Property
						if (fi != null) {
							if (fi.PropertyInfo.CanWrite) {
								if (value == null && !fi.Nullable)
									obj.SetProperty(fieldName, fi.CreateNullSubstitution());
								else
									obj.SetProperty(fieldName, value);
							}
						} else { 
							// Call set method
							System.Reflection.PropertyInfo pi = session.Types[doband.ObjectType].SourceType.GetProperty(fieldName);
							if (pi != null && pi.CanWrite) {
								pi.SetValue(obj, value, null);
							}
						}

					}
				}
				ServiceShortcuts.GetEventService(session).ChangedEvent(obj);
			} catch (TargetInvocationException ie) {
				// Reflection wraps setter exceptions in TargetInvocationException, possibly
				// several levels deep. The innermost cause is rethrown so callers see the real
				// error.
				while (ie.InnerException is TargetInvocationException) {
					ie = (TargetInvocationException)ie.InnerException;
				}
				throw ie.InnerException;
			}
		}

		/// <summary>
		/// Deletes the row's object in a transaction and cancels the grid's own deletion. Row and
		/// list cleanup is left to the Delete branch of EventService_AfterChanges. Cached child ID
		/// lists keyed by the removed ID are dropped.
		/// </summary>
		protected override void OnRowDeleting(RowDeletingEventArgs e) {
			if (!isClearing) {
				Session session = edit_session;

				isSavingData = true;
				try {
					WinfraBand band = GetWinfraBandByBand(e.Row.Band);
					List<long> cachedIdList = GetCachedIdList(e.Row.ParentRow, e.Row.ParentCollection, band);
					DataObject obj = session[GetObjectIDByRow(e.Row, cachedIdList)];
					if (obj != null) {
						long id = obj.ID;
						TransactionController trans = session.CreateTransactionController(TransactionMode.TransactionRequired);
						try {
							obj.Remove();
							e.Cancel = true;
							trans.Commit();
						} catch {
							trans.Rollback();
							throw;
						}
						// Remove child bands
						foreach (WinfraBand cband in band.ChildBands) {
							cband.cachedIdLists.Remove(id);
						}
					}
				} finally {
					isSavingData = false;
				}
			}
			base.OnRowDeleting(e);
		}

				private bool isClearing;

		#endregion

		/// <summary>
		/// Returns 0 for a negative index, a missing list, or an index past the list, such as the
		/// new-row position. 0 therefore means no object.
		/// </summary>
		private static long GetObjectIDByRow(UltraDataRow row, IList<long> ids) {
			return row.Index < 0 || ids == null || row.Index >= ids.Count ? 0L : ids[row.Index];
		}

		[Obsolete("Use GetObjectIDByRow instead and use your session. This function can return objects from another session.")]
		public DataObject GetObjectByRow(UltraDataRow row) {
			Int64 id = GetObjectIDByRow(row);
			return id > 0 ? Session[id] : null;
		}

		public long GetObjectIDByRow(UltraDataRow row) {
			WinfraBand band = GetWinfraBandByBand(row.Band);
			if (band != null) {
				List<long> ids = GetCachedIdList(row.ParentRow, row.ParentCollection, band);
				return GetObjectIDByRow(row, ids);
			}
			return 0L;
		}
		/// <summary>
		/// Finds the row for an ID within one rows collection. It returns null if the band is
		/// unknown, the list is missing, the ID is absent, or the index is beyond the collection.
		/// </summary>
		public UltraDataRow GetDataRowByObjectId(long objectId, UltraDataRowsCollection rows)
		{
			WinfraBand band = GetWinfraBandByBand(rows.Band);
			if (band != null)
			{
				List<long> ids = GetCachedIdList(rows.ParentRow, rows, band);
				if (ids == null)
					return null;

				int index = ids.IndexOf(objectId);

				if (index >= 0 && index < rows.Count)
					return rows[index];
			}
			return null;
		}

		/// <summary>
		/// Finds the parent's ID by recursing up the parent rows. For example, a parent at index 2
		/// of root list [10,11,12] has ID 12, and the child list is then read once from object 12's
		/// ParentField collection and kept under key 12. Returns null for an unknown band or a
		/// parent without an ID.
		/// </summary>
		private List<long> GetCachedIdList(UltraDataRow parentRow, UltraDataRowsCollection rows, WinfraBand band) {
			List<long> cachedIdList = null;
			if (band != null) {
				// Root band
				if (parentRow == null) {
					cachedIdList = band.cachedIdLists.ContainsKey(0) ? band.cachedIdLists[0] : null;
				} else {
					long parentID = GetObjectIDByRow(parentRow, GetCachedIdList(parentRow.ParentRow, parentRow.ParentCollection, GetWinfraBandByBand(parentRow.Band)));
					if (parentID > 0) {
						if (!band.cachedIdLists.ContainsKey(parentID)) {
							DataObjectCollection col = (DataObjectCollection)Session[parentID].GetProperty(band.ParentField);
							cachedIdList = new List<long>(col.GetIDs());
							band.cachedIdLists.Add(parentID, cachedIdList);
							// The first read of a child list sets the collection's row count to
							// match.
							rows.SetCount(cachedIdList.Count);
						} else {
							cachedIdList = band.cachedIdLists[parentID];
						}
					}
				}
			}
			return cachedIdList;
		}
		#region Create events
		public event CreateDataObjectHandler CreateDataObject;
		protected void InvokeCreateDataObjectEvent(CreateDataObjectArgs args) {
			if (CreateDataObject != null)
				CreateDataObject(this, args);
		}
		#endregion

		/// <summary>
		/// Both session properties return the same Settings.Session.
		/// </summary>
		private static Session Session {
			get {
				return Settings.Session;
			}
		}

		private static Session edit_session {
			get {
				return Settings.Session;
			}
		}

		public Settings.GetSessionHandler GetSession;

		#region Grid control
		/// <summary>
		/// The grid which is controlling the this datasource.
		/// This datasource will be odified to match the modifications of the grid.
		/// </summary>
		public Editors.WinfraGrid Grid {
			get { return grid; }
			// The sort handler is moved from the old grid to the new one, so only the current grid
			// drives sorting.
			set {
				// Remove reference to previous grid
				if (grid != null)
					grid.BeforeSortChange -= BeforeSortChange;
				grid = value;
				if (grid != null)
					grid.BeforeSortChange += BeforeSortChange;
			}
		}
		private Editors.WinfraGrid grid;
		/// <summary>
		/// With ExternalSortMulti, sorting is done by the query. Grid sorting is cancelled and
		/// stays cancelled unless exactly one sortable column is chosen. For example, descending on
		/// Name gives "{{Name}} desc", which becomes "{Name} desc" once the command is formatted.
		/// </summary>
		private void BeforeSortChange(object sender, BeforeSortChangeEventArgs e) {
			if (Session == null) return;
			if (grid.DisplayLayout.Override.HeaderClickAction == HeaderClickAction.ExternalSortMulti) {
				// Cancel events since we are doing sorting via the query
				e.Cancel = true;

				if (e.SortedColumns.Count != 1) {
					return;
				}
				string sortKey = e.SortedColumns[0].Key;

				string columnKey;
				bool readOnly;
				string queryText;
				// The sort key is resolved against the root band, so only root band columns are
				// tested.
				ResolveFieldNameDeep(winfraBand, sortKey, out columnKey, out readOnly, out queryText);

				// Not sortable
				if (string.IsNullOrEmpty(queryText))
					return;
				// Create select query
				selectCommandSorting = "{{" + queryText + "}} "
					+ (e.SortedColumns[0].SortIndicator == SortIndicator.Descending ? "desc" : "");

				// Clear column sorting of ultragrid and send data update notification
				e.Cancel = false;
				// Recomposes the select command with the new sort clause and reloads all rows in
				// that order.
				OnSelectCommandChanged();
			}
		}
		#endregion
		/// <summary>
		/// Logic to ensuring every DataRow for an indexed objectPath is cached.
		/// </summary>
		private class DataCache {
			/// <summary>
			/// Cached values, stored per row and then per column, for every column of the row's
			/// band.
			/// </summary>
			private readonly Dictionary<UltraDataRow, Dictionary<UltraDataColumn, object>> items = new Dictionary<UltraDataRow, Dictionary<UltraDataColumn, object>>(32);

			public delegate object GetValueHandler(UltraDataRow row, UltraDataColumn column);

			public object GetCachedValue(UltraDataRow row, UltraDataColumn column, GetValueHandler handler) {
				Dictionary<UltraDataColumn, object> cache = GetCachedRow(row, handler);
				return cache[column];
			}

			/// <summary>
			/// On the first access for a row, every column of its band is filled at once through
			/// the handler.
			/// </summary>
			private Dictionary<UltraDataColumn, object> GetCachedRow(UltraDataRow row, GetValueHandler handler) {
				Dictionary<UltraDataColumn, object> cache;

				if (!items.TryGetValue(row, out cache)) {
					items.Add(row, cache = new Dictionary<UltraDataColumn, object>(16));

					foreach (UltraDataColumn column in row.Band.Columns)
						cache.Add(column, handler(row, column));
				}

				return cache;
			}

			/// <summary>
			/// Resetting the grid row's own cached values makes the grid request the cells again,
			/// so they are refilled here.
			/// </summary>
			public void Remove(UltraDataRow row) {
				if (items.ContainsKey(row))
					items.Remove(row);
				
				row.ResetCachedValues();
			}

			public void Clear() {
				items.Clear();
			}

			/// <summary>
			/// Only rows not yet cached are loaded, all inside one transaction.
			/// </summary>
			public void EnsureRowsAreCached(IEnumerable<UltraDataRow> rows, GetValueHandler handler) {
				Session.TransactionalOperation dehandler = null;
				{
					List<UltraDataRow> reload = new List<UltraDataRow>();

					foreach (UltraDataRow row in rows) {
						if (!items.ContainsKey(row))
							reload.Add(row);
					}
					
					if (reload.Count > 0) {
						if (dehandler == null) {
							dehandler = delegate() {
								foreach (UltraDataRow row in reload)
									GetCachedRow(row, handler);
							};
						}

						ExecTransactionally(dehandler);
					}
				}
			}
		}

		#region Transaction Handlers
		/// <summary>
		/// Every object access in this class runs through here on the shared session.
		/// </summary>
		private static void ExecTransactionally(Session.TransactionalOperation handler) {
			Utils.ExecTransactionally(Session, handler);
		}
		#endregion
	}
}
