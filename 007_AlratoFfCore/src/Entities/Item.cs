namespace Alrato.Ff.Core.Entities
{
	using System;

	using DataObjects.NET;
	using DataObjects.NET.Attributes;
	using DataObjects.NET.ObjectModel;
	using Alrato.Common.Exceptions;
	using Alrato.Common;
	using Alrato.Data;
	using Alrato.Data.Entities;

	/// <summary>
	/// Represents an item.
	/// </summary>
	public abstract class Item : EntityBase
	{
		/// <summary>
		/// Gets the parent document where this item belongs.
		/// </summary>
		/// <value>The document.</value>
		public abstract ItemsDocument Document { get; }

		/// <summary>
		/// Gets the source item of this item.
		/// </summary>
		/// <value>The source item.</value>
		[Nullable]
		public abstract Item Source { get; }

		/// <summary>
		/// Gets the collection of items that references this item as the <see cref="Item.Source"/>.
		/// </summary>
		/// <value></value>
		[PairTo(typeof(Item), "Source")]
		public abstract DataObjectCollection<Item> RelatedItems { get; }

		/// <summary>
		/// Gets the number of this item.
		/// </summary>
		/// <value>The number.</value>
		[Indexed]
		public abstract int Index { get; }

		/// <summary>
		/// Gets or sets the product.
		/// </summary>
		/// <value>The product.</value>
		[Nullable]
		public abstract Product Product { get; set; }

		/// <summary>
		/// Gets or sets the unit code (e.g. KS, M, CM).
		/// </summary>
		/// <value>The unit code.</value>
		[Nullable]
		[BlockDeletion]
		public abstract Unit Unit { get; set; }

		/// <summary>
		/// Gets or sets the quantity.
		/// </summary>
		/// <value>The quantity.</value>
		public abstract decimal Quantity { get; set; }

		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		/// <value>The description.</value>
		[Length(2048)]
		public abstract string Description { get; set; }

		#region Overrides

		#region IDataObject Members

		/// <summary>
		/// Performs the suplementary operations which is nesseccary during the new object creation.
		/// </summary>
		protected override void OnCreate()
		{
			// Items must be created with their owning document; the parameterless creation path
			// always throws.
			throw new UseOfInvalidConstructorException(this.Type.SourceType);
		}

		protected virtual void OnCreate(ItemsDocument document)
		{
			if (document == null)
				throw new ArgumentNullException("document");
			// The new item is appended at the end: index equals the current item count, before
			// this item is included.
			SetProtectedProperty("Index", document.Items.Count);
			SetProtectedProperty("Document", document);
			Quantity = 1;
		}

		/// <summary>
		/// Performs the suplementary operations which is nesseccary during the new object removal.
		/// </summary>
		protected override void OnRemove()
		{
			// Zeroing the quantity first lets the document totals drop this item before the later
			// items close the gap by shifting down one index.
			Quantity = 0;
			foreach (Item item in Document.Items)
				if (item.Index > Index)
					item.SkewIndex(-1);
			base.OnRemove();
		}

		#endregion

		/// <summary>
		/// ProductCode field
		/// </summary>
		[Nullable]
		public virtual string ProductCode
		{
			get
			{
				string productCode = (string)GetProperty("ProductCode");
				if (productCode == null)
				{
					if (Product != null)
						return Product.Code;
					productCode = string.Empty;
				}
				return productCode;
			}
			set
			{
				SetProperty("ProductCode", value);
			}
		}

		/// <summary>
		/// Gets or sets the unit code (e.g. KS, M, CM).
		/// </summary>
		/// <value>The unit code.</value>
		[NotPersistent]
		public virtual string UnitCode
		{
			get
			{
				return Unit == null ? null : Unit.Code;
			}
			set
			{
				Unit = Lookup.Unit(Document.CompanyProfile, value);
			}
		}

		#endregion

		private bool _isBeingCopied;

	    /// <summary>
	    /// Gets a value determining whether there is item being copied to the current item.
	    /// </summary>
	    [NotPersistent]
	    protected virtual bool IsBeingCopied
	    {
	        get { return _isBeingCopied; }
	    }

		#region Virtual Members

		/// <summary>
		/// Copies this entity to the targetParent.
		/// </summary>
		/// <param name="targetParent">The target parent.</param>
		/// <returns>Copy of this item</returns>
		public virtual Item CopyTo(ItemsDocument targetParent)
		{
			Item item = targetParent.AppendNewItem();
			item.SetProtectedProperty("Source", this);
		    // Suppresses LoadFromProduct while fields are copied, so product defaults do not
		    // overwrite the copied description, unit and code.
		    item._isBeingCopied = true;
		    Item retVal;
            try
            {
                foreach (Field f in Type.Fields)
                {
			        // Only fields that exist on the target type and pass CopyField are copied.
			        if (item.Type.Fields[f.Name] != null && CopyField(f))
			        {
			            item.SetProperty(f.Name, GetProperty(f.Name));
			        }
                }
               
			    retVal = item;
            }
		    finally
		    {
		        item._isBeingCopied = false;
		    }
		    return retVal;
		}

		[Transactional(TransactionMode.Neutral)]
		protected virtual bool CopyField(Field f)
		{
			// Excludes base DataObject fields, paired collections, read-only properties, and
			// Source and Index, which the copy sets itself.
			return !Domain.Types[typeof(DataObjects.NET.DataObject)].Fields.Contains(f) && Type.GetPairTo(f) == null && f.PropertyInfo.CanWrite && f.Name != "Source" && f.Name != "Index";
		}

		protected override void OnSetProperty(string name, Culture culture, object value)
		{
			// An item can never be moved to another document once it has one.
			if (name == "Parent" && Document != null && value != null)
				throw new InvalidOperationException("Item - Parent cannot be changed");
			if (IsFieldLocked(name))
				throw new Alrato.Ff.Core.Exceptions.ObjectIsLockedException(Document);
			base.OnSetProperty(name, culture, value);
		}

		/// <summary>
		/// Is called when a property has been changed.
		/// </summary>
		protected override void OnPropertyChanged(string name, Culture culture, object value)
		{
			// Choosing a product fills code, unit and description from it, except during CopyTo.
			if (name == "Product" && value != null && !_isBeingCopied)
				LoadFromProduct((Product)value);

			if (name == "ProductCode")
			{
				Product p = Lookup.Product(Document.CompanyProfile, (string)value);
				// The comparison stops the Product/ProductCode change loop: LoadFromProduct sets
				// ProductCode, which resolves to the same product.
				if (p != Product)
					Product = p;
			}

			base.OnPropertyChanged(name, culture, value);
		}

		protected virtual bool IsFieldLocked(string name)
		{
			ItemsDocument doc = Document;
			// On a locked document only Product may still be set.
			return doc != null && doc.IsLocked && name != "Product";
		}

		/// <summary>
		/// Loads the item from product.
		/// </summary>
		/// <param name="product">The product.</param>
		/// <exception cref="ArgumentNullException"><c>product</c> is null.</exception>
		protected virtual void LoadFromProduct(Product product)
		{
			if (product == null)
				throw new ArgumentNullException("product");

			ProductCode = product.Code;
			Unit = product.Unit;
			Description = product.Description;
		}

		#endregion

		#region Methods

		private void SkewIndex(int delta)
		{
			SetProtectedProperty("Index", Index + delta);
		}

		public virtual void SetIndex(int newIndex)
		{
			int oldIndex = Index;

			int indexDelta;
			string condition;
			// Moving down shifts the items in between up by one; moving up shifts them down.
			// Example: moving index 1 to 3 moves items 2 and 3 to 1 and 2.
			if (newIndex > oldIndex)
			{
				indexDelta = -1;
				condition = "{Index} > " + oldIndex + " and {Index} <= " + newIndex;
			}
			else
			{
				indexDelta = 1;
				condition = "{Index} < " + oldIndex + " and {Index} >= " + newIndex;
			}
			foreach (Item it in Document.Items.CreateQuery("Select Item Where " + condition).Execute())
				it.SkewIndex(indexDelta);
			SetProtectedProperty("Index", newIndex);
		}

		/// <summary>
		/// Moves the item down.
		/// </summary>
		public virtual void MoveDown()
		{
			int newIndex = Index + 1;
			// MoveDown and MoveUp do nothing at the last and first positions.
			if (newIndex < Document.Items.Count)
				SetIndex(newIndex);
		}

		/// <summary>
		/// Moves the item up.
		/// </summary>
		public virtual void MoveUp()
		{
			int newIndex = Index - 1;
			if (newIndex >= 0)
				SetIndex(newIndex);
		}

		internal protected virtual void OnDocumentSent()
		{
		}

		internal protected virtual void OnDocumentReturned()
		{
		}

		public virtual Product CreateProduct()
		{
			Product p = Create.Product(Document.CompanyProfile, ProductCode);
			p.Unit = Unit;
			p.Description = Description;
			return p;
		}

		#endregion
	}
}
