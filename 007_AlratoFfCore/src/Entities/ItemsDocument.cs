#region Using Directives

using System;
using System.Collections.Generic;
using Alrato.Ff.Core.Exceptions;
using Alrato.Data;
using Alrato.Data.Entities;
using Alrato.Ff.Core;
using DataObjects.NET;
using DataObjects.NET.Attributes;
using Alrato.Common;

#endregion

namespace Alrato.Ff.Core.Entities
{
	/// <summary>
	/// Items are contained in the document, so removing the document also removes its items.
	/// </summary>
	[Abstract]
	public abstract class ItemsDocument : Document
	{
		#region DataMembers ......................................................

		/// <summary>
		/// Gets or sets the <see cref="OrderedItemList"/>.
		/// </summary>
		/// <value>The <see cref="OrderedItemList"/> value.</value>
		[PairTo(typeof(Item), "Document")]
		[ItemType(typeof(Item))]
		[Contained(true)]
		public abstract DataObjectCollection<Item> Items { get; }

		#endregion

		#region Properties .......................................................

		/// <summary>
		/// Gets the sorted list of items.
		/// </summary>
		/// <value>The sorted items.</value>
		/// <remarks>This property should not be used in any loops which is based on element count.</remarks>
		[NotPersistent]
		public virtual IList<Item> SortedItems
		{
			get
			{
				// The items are preloaded so that sorting by Index does not fetch each item one at
				// a time.
				Items.Preload();
				List<Item> result = new List<Item>(Utils.CastEnumerable<Item>(Items));
				// Returns a new sorted list, so changing the collection later does not reorder
				// this result.
				result.Sort(delegate(Item x, Item y) { return x.Index.CompareTo(y.Index); });
				return result;
			}
		}

		#endregion

		#region Methods ..........................................................

        ///<summary>
        ///Adds new <see cref="Item"/> to the <see cref="Items"/> collection.
        ///</summary>
        ///<returns>The <see cref="Item"/>.</returns>
		/// <remarks> Called from script.</remarks>
        [Transactional(TransactionMode.Off)]
		public virtual Item AppendNewItem()
		{
			return CreateItem();
		}

        ///<summary>
        ///Adds new <see cref="Item"/> to the <see cref="Items"/> collection.
        ///</summary>
        ///<returns>The <see cref="Item"/>.</returns>
		/// <remarks> Called from script.</remarks>
        [Transactional(TransactionMode.Off)]
		public virtual Item InsertNewItem(int index)
		{
			Item item = null;
			// Creation and reindexing run in one serializable transaction, so an item is never
			// left without its requested index.
			Session.ExecTransactionally(TransactionMode.Serializable, delegate
			{
				item = CreateItem();
				item.SetIndex(index);
			});

			return item;
		}

		/// <summary>
		/// Creates an unintialized item.
		/// </summary>
		/// <returns></returns>
		protected abstract Item CreateItem();

		/// <summary>
		/// Called when the status has been changed, directly after assignment has happened.
		/// </summary>
		/// <param name="newStatus">The new status.</param>
		/// <param name="oldStatus">The old status.</param>
		protected override void OnStatusChanged(DocumentStatus newStatus, DocumentStatus oldStatus)
		{
			base.OnStatusChanged(newStatus, oldStatus);

			// Items are notified only when the document crosses the draft boundary; a change
			// between two non-draft statuses does nothing.
			if (oldStatus <= DocumentStatus.Draft && newStatus > DocumentStatus.Draft)
			{
				foreach (Item item in Items)
					item.OnDocumentSent();
			}
			else if (oldStatus > DocumentStatus.Draft && newStatus <= DocumentStatus.Draft)
			{
				foreach (Item item in Items)
					item.OnDocumentReturned();
			}
		}


		/// <summary>
		/// Called when the content need to be copied from this <see cref="Document"/> to the given one.
		/// </summary>
		/// <param name="targetDocument">The target document.</param>
		protected override void CopyContent(Document targetDocument)
		{
			base.CopyContent(targetDocument);

			// Items are copied only when the target is also an items document; other targets
			// receive only the fields.
			if (targetDocument is ItemsDocument)
				AppendItemsToDocument((ItemsDocument)targetDocument);

		}

		/// <summary>
		/// Appends to document.
		/// </summary>
		/// <param name="document">The document.</param>
		public virtual void AppendItemsToDocument(ItemsDocument document)
		{
			if (document == null)
				throw new ArgumentNullException("document");

			// Copying in Index order preserves the item order in the target document.
			foreach (Item item in SortedItems)

				item.CopyTo(document);
		}

		#endregion
	}
}
