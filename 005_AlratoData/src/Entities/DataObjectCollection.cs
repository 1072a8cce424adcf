using System;
using System.Collections;
using System.Collections.Generic;
using Alrato.Data.Entities;
using DataObjects.NET;
using DataObjects.NET.Attributes;

namespace Alrato.Data.Entities
{
	/// <summary>
	/// Represents a collection of <see cref="DataObject"/> items.
	/// </summary>
	/// <typeparam name="T"><see cref="DataObject"/> descendant.</typeparam>
	public abstract class DataObjectCollection<T> : DataObjectCollection, IEnumerable<T>
		where T : DataObjects.NET.IDataObject
	{
		/// <summary>
		/// Initializes a new instance of this type.
		/// </summary>
		/// <param name="itemType">Type of the collection items.
		/// </param>
		protected DataObjectCollection(Type itemType)
			: base(itemType)
		{
			// Check is made once at construction, so the casts in the indexer and the enumerator
			// can assume every stored item is a T.
			if (!typeof(T).IsAssignableFrom(itemType))
				throw new InvalidOperationException(
					"The DataObjectCollection of type "
					+ typeof(T).FullName
					+ " cannot be used with " + itemType.FullName + " items.");
		}

		/// <summary>
		/// Gets or sets the element at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the element to get or set.
		/// </param>
		/// <returns>The element at the specified index.</returns>
		[Transactional(TransactionMode.Inherits)]
		public T this[int index] {
			// Cast relies on the constructor check; an index outside the list throws from the
			// underlying List.
			get { return (T)List[index]; }
			set { List[index] = value; }
		}

		/// <summary>
		/// Adds entry at the end of the collection.
		/// </summary>
		/// <param name="item">Item to add.</param>
		/// <returns></returns>
		public virtual int Add(T item)
		{
			// Returns the position the underlying list assigns to the new item.
			return List.Add(item);
		}

		/// <summary>
		/// Gets an enumerator that iterates through the collection.
		/// </summary>
		/// <returns>The enumerator that iterates through the collection.</returns>
		public virtual IEnumerator<T> GetEnumerator()
		{
			// Iterates the untyped List and casts lazily, so each item is cast only when the
			// caller reaches it.
			foreach (DataObjects.NET.IDataObject dataObject in List)
				yield return (T)dataObject;
		}
	}
}
