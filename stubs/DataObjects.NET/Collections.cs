// Part of the stand-in for DataObjects.NET: collection fields of persistent objects. DataObjectCollection keeps
// its items' IDs and the other side of a [PairTo] pair in step; ValueTypeCollection holds struct values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DataObjects.NET.ObjectModel;

namespace DataObjects.NET
{
	/// <summary>Collection of persistent objects held by a field of its owner.</summary>
	public class DataObjectCollection : IEnumerable
	{
		private readonly List<long> ids = new List<long>();
		private readonly System.Type itemType;
		private DataObject owner;
		private Field field;
		private IList list;

		protected DataObjectCollection(System.Type itemType)
		{
			this.itemType = itemType ?? typeof(IDataObject);
		}

		internal void Attach(DataObject owner, Field field)
		{
			this.owner = owner;
			this.field = field;
		}

		internal void Load(long[] stored)
		{
			ids.Clear();
			ids.AddRange(stored);
		}

		/// <summary>The items as an untyped list; changes go through Add and Remove.</summary>
		protected IList List { get { return list ?? (list = new ListView(this)); } }

		public DataObject Owner { get { return owner; } }
		public Session Session { get { return owner.Session; } }
		public Field Field { get { return this.field; } }
		public System.Type ItemType { get { return itemType; } }

		public int Count { get { return Items().Count; } }

		internal List<DataObject> Items()
		{
			List<DataObject> result = new List<DataObject>();
			foreach (long id in ids)
			{
				DataObject o = owner.Session[id];
				if (o != null) result.Add(o);
			}
			return result;
		}

		internal DataObject[] ToArray() { return Items().ToArray(); }
		internal bool ContainsId(long id) { return ids.Contains(id); }

		public long[] GetIDs() { return Items().Select(o => o.ID).ToArray(); }
		public bool Contains(IDataObject item) { return item != null && ids.Contains(item.ID) && item.State != DataObjectState.Removed; }
		public int IndexOf(IDataObject item) { return item == null ? -1 : Items().IndexOf(item as DataObject); }
		public DataObject this[int index] { get { return Items()[index]; } }
		public IEnumerator GetEnumerator() { return Items().GetEnumerator(); }

		public int Add(IDataObject dataObject)
		{
			DataObject item = (DataObject)dataObject;
			if (item == null) throw new ArgumentNullException("item");
			if (!itemType.IsInstanceOfType(item))
				throw new ArgumentException("Item of type " + item.Type.Name + " doesn't fit a collection of " + itemType.Name + ".", "item");
			if (!Contains(item))
				owner.Session.InTransaction(() =>
				{
					Field pair = field.PairToName == null ? null : item.Type.Fields[field.PairToName];
					if (pair != null && pair.IsReference)
					{
						if (!ReferenceEquals(item.GetValue(pair, null), owner)) item.SetValue(pair, null, owner);
						AddInternal(item);
					}
					else if (pair != null && pair.IsCollection)
					{
						AddInternal(item);
						((DataObjectCollection)item.GetCollection(pair)).AddInternal(owner);
					}
					else
					{
						AddInternal(item);
						foreach (DataObjectCollection c in item.PairedCollections(owner, field.Name)) c.AddInternal(owner);
					}
				});
			return IndexOf(item);
		}

		public void Remove(IDataObject dataObject)
		{
			DataObject item = dataObject as DataObject;
			if (item == null || !ids.Contains(item.ID)) return;
			owner.Session.InTransaction(() =>
			{
				Field pair = field.PairToName == null ? null : item.Type.Fields[field.PairToName];
				if (pair != null && pair.IsReference)
				{
					if (ReferenceEquals(item.GetValue(pair, null), owner) && item.StoredState != DataObjectState.Removed) item.SetValue(pair, null, null);
					RemoveInternal(item);
				}
				else if (pair != null && pair.IsCollection)
				{
					RemoveInternal(item);
					((DataObjectCollection)item.GetCollection(pair)).RemoveInternal(owner);
				}
				else
				{
					RemoveInternal(item);
					foreach (DataObjectCollection c in item.PairedCollections(owner, field.Name)) c.RemoveInternal(owner);
				}
			});
		}

		public void Clear()
		{
			owner.Session.InTransaction(() => { foreach (DataObject item in ToArray()) Remove(item); });
		}

		private bool PairedToReference(DataObject item)
		{
			if (field.PairToName == null) return false;
			Field pair = item.Type.Fields[field.PairToName];
			return pair != null && pair.IsReference;
		}

		internal void AddInternal(DataObject item)
		{
			AddInternal(item, false);
		}

		internal void AddInternal(DataObject item, bool fromReference)
		{
			if (ids.Contains(item.ID)) return;
			owner.RaiseContentChanging(field, item);
			ids.Add(item.ID);
			owner.Session.Undo(() => ids.Remove(item.ID));
			owner.Touch();
			if (!fromReference && !PairedToReference(item)) item.CallReference(owner, field.Name, true);
			owner.RaiseContentChanged(field, item);
		}

		internal void RemoveInternal(DataObject item)
		{
			RemoveInternal(item, false);
		}

		internal void RemoveInternal(DataObject item, bool fromReference)
		{
			int index = ids.IndexOf(item.ID);
			if (index < 0) return;
			owner.RaiseContentChanging(field, item);
			ids.RemoveAt(index);
			owner.Session.Undo(() => ids.Insert(Math.Min(index, ids.Count), item.ID));
			owner.Touch();
			if (!fromReference && !PairedToReference(item)) item.CallReference(owner, field.Name, false);
			owner.RaiseContentChanged(field, item);
		}

		public Query CreateQuery() { return new Query(Session, null, this); }
		public Query CreateQuery(string text) { return new Query(Session, text, this); }

		/// <summary>Loads the items; they are read on first use anyway.</summary>
		public void Preload() { Items(); }

		/// <summary>Reads the items again.</summary>
		public void Reload() { Items(); }

		private sealed class ListView : IList
		{
			private readonly DataObjectCollection c;
			public ListView(DataObjectCollection c) { this.c = c; }
			public int Add(object value) { return c.Add((DataObject)value); }
			public void Clear() { c.Clear(); }
			public bool Contains(object value) { return c.Contains(value as DataObject); }
			public int IndexOf(object value) { return c.IndexOf(value as DataObject); }
			/// <summary>
			/// The index is ignored and the value goes through Add, unlike IList.Insert, which puts
			/// the value at that index; an item the collection already holds is not added again.
			/// </summary>
			public void Insert(int index, object value) { c.Add((DataObject)value); }
			public void Remove(object value) { c.Remove(value as DataObject); }
			public void RemoveAt(int index) { c.Remove(c.Items()[index]); }
			public bool IsFixedSize { get { return false; } }
			public bool IsReadOnly { get { return false; } }
			public object this[int index]
			{
				get { return c.Items()[index]; }
				// Setting an item removes the old one and adds the new one through Add, so the new
				// item lands at the end and not at index, as IList's indexer would place it; when
				// the new item is already held, nothing is added back and Count drops by one.
				set
				{
					DataObject old = c.Items()[index];
					if (ReferenceEquals(old, value)) return;
					c.Remove(old);
					c.Add((DataObject)value);
				}
			}
			public void CopyTo(Array array, int index) { ((ICollection)c.Items()).CopyTo(array, index); }
			public int Count { get { return c.Count; } }
			public bool IsSynchronized { get { return false; } }
			public object SyncRoot { get { return c; } }
			public IEnumerator GetEnumerator() { return c.GetEnumerator(); }
		}
	}

	/// <summary>Told when a value type collection of the object changes.</summary>
	public interface IValueTypeCollectionEvents
	{
		void OnValueTypeCollectionChanged(ValueTypeCollection collection);
	}

	/// <summary>One value of a ValueTypeCollection.</summary>
	public class ValueTypeCollectionEntry
	{
		private readonly ValueTypeCollection collection;
		private readonly int index;

		internal ValueTypeCollectionEntry(ValueTypeCollection collection, int index)
		{
			this.collection = collection;
			this.index = index;
		}

		public object Value
		{
			get { return collection.GetAt(index); }
			set { collection.SetAt(index, value); }
		}

		public int Index { get { return index; } }
	}

	/// <summary>Collection of struct values held by a field of its owner.</summary>
	public class ValueTypeCollection : IEnumerable
	{
		private readonly List<object> items = new List<object>();
		private DataObject owner;
		private Field field;

		internal ValueTypeCollection() { }

		internal void Attach(DataObject owner, Field field)
		{
			this.owner = owner;
			this.field = field;
		}

		internal void Load(object[] stored)
		{
			items.Clear();
			foreach (object v in stored) items.Add(Persistence.Decode(v, owner.Session));
		}

		internal object[] ToArray() { return items.ToArray(); }

		public object Owner { get { return owner; } }
		public Field Field { get { return this.field; } }
		public int Count { get { return items.Count; } }
		public ValueTypeCollectionEntry this[int index]
		{
			get
			{
				if (index < 0 || index >= items.Count) throw new ArgumentOutOfRangeException("index");
				return new ValueTypeCollectionEntry(this, index);
			}
		}

		internal object GetAt(int index) { return items[index]; }

		internal void SetAt(int index, object value)
		{
			Change(() =>
			{
				object old = items[index];
				items[index] = value;
				owner.Session.Undo(() => items[index] = old);
			});
		}

		public int Add(object value)
		{
			Change(() =>
			{
				items.Add(value);
				owner.Session.Undo(() => items.RemoveAt(items.Count - 1));
			});
			return items.Count - 1;
		}

		public void AddRange(object[] values)
		{
			foreach (object v in values) Add(v);
		}

		public void Insert(int index, object value)
		{
			Change(() =>
			{
				items.Insert(index, value);
				owner.Session.Undo(() => items.RemoveAt(index));
			});
		}

		public void RemoveAt(int index)
		{
			Change(() =>
			{
				object old = items[index];
				items.RemoveAt(index);
				owner.Session.Undo(() => items.Insert(index, old));
			});
		}

		public void Clear()
		{
			Change(() =>
			{
				List<object> old = items.ToList();
				items.Clear();
				owner.Session.Undo(() => { items.Clear(); items.AddRange(old); });
			});
		}

		private void Change(Action action)
		{
			owner.Session.InTransaction(() =>
			{
				action();
				owner.Touch();
				owner.RaiseContentChanged(field, null);
			});
		}

		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < items.Count; i++) yield return new ValueTypeCollectionEntry(this, i);
		}
	}
}
