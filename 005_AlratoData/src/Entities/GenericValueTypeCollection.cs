using System;
using System.Collections;
using System.Collections.Generic;
using DataObjects.NET;

namespace Alrato.Data.Entities
{
	/// <summary>
	/// Generic version of <see cref="ValueTypeCollection"/> and a thin wrapper for it.
	/// Can be used with value types only; objects are not suitable for this type.
	/// </summary>
	/// <typeparam name="T">The type of element.</typeparam>
	public partial class GenericValueTypeCollection<T> : IList<T>, IList
	{
		/// <summary>
		/// Source collection.
		/// </summary>
		protected ValueTypeCollection source;

		/// <summary>
		/// Initializes a new instance of the <see cref="GenericValueTypeCollection&lt;T&gt;"/> class.
		/// </summary>
		/// <param name="collection">The collection.</param>
		public GenericValueTypeCollection(ValueTypeCollection collection)
		{
			// The wrapper keeps no copy; every read and write goes straight to the source
			// collection, and changes made directly on the source do not raise Changed.
			this.source = collection;
		}

		#region IList Members

		/// <summary>
		/// Adds an item to the <see cref="T:System.Collections.IList"/>.
		/// </summary>
		/// <param name="value">The <see cref="T:System.Object"/> to add to the <see cref="T:System.Collections.IList"/>.</param>
		/// <returns>
		/// The position into which the new element was inserted.
		/// </returns>
		/// <exception cref="T:System.NotSupportedException">
		/// The <see cref="T:System.Collections.IList"/> is read-only.
		/// -or-
		/// The <see cref="T:System.Collections.IList"/> has a fixed size.
		/// </exception>
		public int Add(object value)
		{
			// Value goes to the source untyped, so a value that is not a T is only caught later
			// when read back with a cast.
			int i = source.Add(value);
			// Owner is notified after each change so it can persist or react to the new contents.
			Changed();
			return i;
		}

		/// <summary>
		/// Determines whether the <see cref="T:System.Collections.IList"/> contains a specific value.
		/// </summary>
		/// <param name="value">The <see cref="T:System.Object"/> to locate in the <see cref="T:System.Collections.IList"/>.</param>
		/// <returns>
		/// True if the <see cref="T:System.Object"/> is found in the <see cref="T:System.Collections.IList"/>; otherwise, false.
		/// </returns>
		public bool Contains(object value)
		{
			// Cast throws if value is not a T; a null value throws for a non-nullable value type.
			return Contains((T)value);
		}

		/// <summary>
		/// Determines the index of a specific item in the <see cref="T:System.Collections.IList"/>.
		/// </summary>
		/// <param name="value">The <see cref="T:System.Object"/> to locate in the <see cref="T:System.Collections.IList"/>.</param>
		/// <returns>
		/// The index of value if found in the list; otherwise, -1.
		/// </returns>
		public int IndexOf(object value)
		{
			return IndexOf((T)value);
		}

		/// <summary>
		/// Inserts an item to the <see cref="T:System.Collections.IList"/> at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which value should be inserted.</param>
		/// <param name="value">The <see cref="T:System.Object"/> to insert into the <see cref="T:System.Collections.IList"/>.</param>
		/// <exception cref="T:System.NotSupportedException">
		/// The <see cref="T:System.Collections.IList"/> is read-only.
		/// -or-
		/// The <see cref="T:System.Collections.IList"/> has a fixed size.
		/// </exception>
		/// <exception cref="T:System.ArgumentOutOfRangeException">
		/// 	<paramref name="index"/> is not a valid index in the <see cref="T:System.Collections.IList"/>.
		/// </exception>
		public void Insert(int index, object value)
		{
			Insert(index, (T)value);
		}

		/// <summary>
		/// Gets a value indicating whether the <see cref="T:System.Collections.IList"/> has a fixed size.
		/// </summary>
		/// <value></value>
		/// <returns>true if the <see cref="T:System.Collections.IList"/> has a fixed size; otherwise, false.</returns>
		public bool IsFixedSize {
			get { return false; }
		}

		/// <summary>
		/// Removes the first occurrence of a specific object from the <see cref="T:System.Collections.IList"/>.
		/// </summary>
		/// <param name="value">The <see cref="T:System.Object"/> to remove from the <see cref="T:System.Collections.IList"/>.</param>
		/// <exception cref="T:System.NotSupportedException">
		/// The <see cref="T:System.Collections.IList"/> is read-only.
		/// -or-
		/// The <see cref="T:System.Collections.IList"/> has a fixed size.
		/// </exception>
		public void Remove(object value)
		{
			Remove((T)value);
		}

		/// <summary>
		/// Gets or sets the element at the specified index.
		/// </summary>
		/// <value></value>
		object IList.this[int index] {
			get { return this[index]; }
			set { this[index] = (T)value; }
		}
		#endregion

		#region ICollection Members

		/// <summary>
		/// Copies the elements of the <see cref="T:System.Collections.ICollection"/> to an <see cref="T:System.Array"/>, starting at a particular <see cref="T:System.Array"/> index.
		/// </summary>
		/// <param name="array">The one-dimensional <see cref="T:System.Array"/> that is the destination of the elements copied from <see cref="T:System.Collections.ICollection"/>. The <see cref="T:System.Array"/> must have zero-based indexing.</param>
		/// <param name="index">The zero-based index in array at which copying begins.</param>
		/// <exception cref="T:System.ArgumentNullException">
		/// 	<paramref name="array"/> is null.
		/// </exception>
		/// <exception cref="T:System.ArgumentOutOfRangeException">
		/// 	<paramref name="index"/> is less than zero.
		/// </exception>
		/// <exception cref="T:System.ArgumentException">
		/// 	<paramref name="array"/> is multidimensional.
		/// -or-
		/// The number of elements in the source <see cref="T:System.Collections.ICollection"/> is greater than the available space from index to the end of the destination array.
		/// </exception>
		/// <exception cref="T:System.ArgumentException">The type of the source <see cref="T:System.Collections.ICollection"/> cannot be cast automatically to the type of the destination <paramref name="array"/>.
		/// </exception>
		public void CopyTo(Array array, int index)
		{
			// Cast throws unless the array is actually a T[]; an object[] is not accepted.
			CopyTo((T[])array, index);
		}

		/// <summary>
		/// Gets a value indicating whether access to the <see cref="T:System.Collections.ICollection"/> is synchronized (thread safe).
		/// </summary>
		/// <value></value>
		/// <returns>true if access to the <see cref="T:System.Collections.ICollection"/> is synchronized (thread safe); otherwise, false.</returns>
		public bool IsSynchronized {
			get { return false; }
		}

		/// <summary>
		/// Gets an object that can be used to synchronize access to the <see cref="T:System.Collections.ICollection"/>.
		/// </summary>
		/// <value></value>
		/// <returns>An object that can be used to synchronize access to the <see cref="T:System.Collections.ICollection"/>.</returns>
		public object SyncRoot {
			// No synchronization object is provided, so callers cannot lock on SyncRoot.
			get { return null; }
		}
		#endregion

		#region IList<T> Members

		/// <summary>
		/// Inserts an item to the <see cref="T:System.Collections.Generic.IList`1"/> at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which <paramref name="item"/> should be inserted.</param>
		/// <param name="item">The object to insert into the <see cref="T:System.Collections.Generic.IList`1"/>.</param>
		/// <exception cref="T:System.ArgumentOutOfRangeException">
		/// 	<paramref name="index"/> is not a valid index in the <see cref="T:System.Collections.Generic.IList`1"/>.
		/// </exception>
		/// <exception cref="T:System.NotSupportedException">
		/// The <see cref="T:System.Collections.Generic.IList`1"/> is read-only.
		/// </exception>
		public void Insert(int index, T item)
		{
			// The item is inserted into the source at index.
			source.Insert(index, item);
			Changed();
		}

		/// <summary>
		/// Removes the <see cref="T:System.Collections.Generic.IList`1"/> item at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the item to remove.</param>
		/// <exception cref="T:System.ArgumentOutOfRangeException">
		/// 	<paramref name="index"/> is not a valid index in the <see cref="T:System.Collections.Generic.IList`1"/>.
		/// </exception>
		/// <exception cref="T:System.NotSupportedException">
		/// The <see cref="T:System.Collections.Generic.IList`1"/> is read-only.
		/// </exception>
		public void RemoveAt(int index)
		{
			// Source performs its own range check; Changed runs only if removal did not throw.
			source.RemoveAt(index);
			Changed();
		}

		/// <summary>
		/// Gets or sets the element at the specified index.
		/// </summary>
		/// <value></value>
		public T this[int index] {
			get {
				// Explicit bound check throws IndexOutOfRangeException rather than
				// ArgumentOutOfRangeException.
				if ((index < 0) || (index >= source.Count))
					throw new IndexOutOfRangeException();
				// Each stored entry wraps its value; the cast unboxes it to T.
				return (T)source[index].Value;
			}
			set {
				if ((index < 0) || (index >= source.Count))
					throw new IndexOutOfRangeException();
				// Entry is updated in place, then the owner is notified.
				source[index].Value = value;
				Changed();
			}
		}

		/// <summary>
		/// Adds an item at the end of the <see cref="T:System.Collections.Generic.ICollection`1"/>
		/// </summary>
		/// <param name="item">The object to add to the <see cref="T:System.Collections.Generic.ICollection`1"/>.</param>
		/// <exception cref="T:System.NotSupportedException">
		/// The <see cref="T:System.Collections.Generic.ICollection`1"/> is read-only.
		/// </exception>
		public void Add(T item)
		{
			// Boxing to object selects the source's untyped Add.
			source.Add(item);
			Changed();
		}

		/// <summary>
		/// Removes all items from the <see cref="T:System.Collections.Generic.ICollection`1"/>.
		/// </summary>
		/// <exception cref="T:System.NotSupportedException">
		/// The <see cref="T:System.Collections.Generic.ICollection`1"/> is read-only.
		/// </exception>
		public void Clear()
		{
			source.Clear();
			Changed();
		}

		/// <summary>
		/// Determines whether the <see cref="T:System.Collections.Generic.ICollection`1"/> contains a specific value.
		/// </summary>
		/// <param name="item">The object to locate in the <see cref="T:System.Collections.Generic.ICollection`1"/>.</param>
		/// <returns>
		/// true if <paramref name="item"/> is found in the <see cref="T:System.Collections.Generic.ICollection`1"/>; otherwise, false.
		/// </returns>
		public bool Contains(T item)
		{
			// Contains and Remove both depend on IndexOf for matching.
			return IndexOf(item) >= 0;
		}

		/// <summary>
		/// Copies to.
		/// </summary>
		/// <param name="array">The array.</param>
		/// <param name="arrayIndex">Index of the array.</param>
		public void CopyTo(T[] array, int arrayIndex)
		{
			// No null or space check; a too-short array throws IndexOutOfRangeException after
			// earlier elements are already written.
			for (int i = 0; i < source.Count; i++)
				array[arrayIndex + i] = (T)source[i].Value;
		}

		/// <summary>
		/// Gets the number of elements contained in the <see cref="T:System.Collections.Generic.ICollection`1"/>.
		/// </summary>
		/// <value></value>
		/// <returns>
		/// The number of elements contained in the <see cref="T:System.Collections.Generic.ICollection`1"/>.
		/// </returns>
		public int Count {
			// Count always mirrors the source, so it reflects changes made directly on it.
			get { return source.Count; }
		}

		/// <summary>
		/// Gets a value indicating whether the <see cref="T:System.Collections.Generic.ICollection`1"/> is read-only.
		/// </summary>
		/// <value></value>
		/// <returns>true if the <see cref="T:System.Collections.Generic.ICollection`1"/> is read-only; otherwise, false.
		/// </returns>
		public bool IsReadOnly {
			get { return false; }
		}

		/// <summary>
		/// Removes the first occurrence of a specific object from the <see cref="T:System.Collections.Generic.ICollection`1"/>.
		/// </summary>
		/// <param name="item">The object to remove.</param>
		/// <returns>
		/// true if item was successfully removed from the <see cref="T:System.Collections.Generic.ICollection`1"/>;
		/// otherwise, false. This method also returns false if item is not found in the original <see cref="T:System.Collections.Generic.ICollection`1"/>.
		/// </returns>
		/// <exception cref="T:System.NotSupportedException">
		/// The <see cref="T:System.Collections.Generic.ICollection`1"/> is read-only.
		/// </exception>
		public bool Remove(T item)
		{
			// Only the first match is removed; duplicates stay.
			int i = IndexOf(item);
			if (i >= 0) {
				RemoveAt(i);
				// RemoveAt already raises Changed, so a successful Remove notifies the owner
				// twice.
				Changed();
				return true;
			}
			// A missing item leaves the collection unchanged and raises no notification.
			return false;
		}
		#endregion

		#region IEnumerable<T> Members

		/// <summary>
		/// Returns an enumerator that iterates through the collection.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.Collections.Generic.IEnumerator`1"></see> that can be used to iterate through the collection.
		/// </returns>
		public IEnumerator<T> GetEnumerator()
		{
			// Values are read from the source lazily as the enumeration proceeds.
			foreach (ValueTypeCollectionEntry entry in source)
				yield return (T)entry.Value;
		}

		/// <summary>
		/// Returns an enumerator that iterates through a collection.
		/// </summary>
		/// <returns>
		/// An <see cref="T:System.Collections.ICollection"/> object that can be used to iterate through the collection.
		/// </returns>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		#endregion

		#region Helper Methods

		/// <summary>
		/// Handles the collection value changes.
		/// </summary>
		protected void Changed()
		{
			// Owners not implementing IValueTypeCollectionEvents get no notification, and a null
			// owner is skipped because the is test fails.
			if (source.Owner is IValueTypeCollectionEvents)
				((IValueTypeCollectionEvents) source.Owner).OnValueTypeCollectionChanged(source);
		}

		/// <summary>
		/// Adds the range of items.
		/// </summary>
		/// <param name="items">The items.</param>
		public void AddRange(IEnumerable<T> items)
		{
			// Items are boxed into an object array because the source AddRange takes untyped
			// values.
			List<object> list = new List<object>();
			foreach (T entry in items)
				list.Add(entry);
			// Whole range goes to the source in one call, so Changed fires once rather than per
			// item; an empty sequence still raises it.
			source.AddRange(list.ToArray());
			Changed();
		}
		#endregion
	}
}
