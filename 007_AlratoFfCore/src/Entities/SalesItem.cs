/*
 * Defines a sales document line with VAT group, unit cost, unit price, discount fraction, and a
 * VAT code derived from the document's VAT zone, the VAT group and the document date. Prices and
 * costs are stored as entered, together with a flag saying whether they include VAT. The Net,
 * Gross, Default and Vat properties convert on read through Calc.DoVatConversion, using the VAT
 * code and the document's VatMode. Changes to quantity, price, discount or VAT data make the
 * owning SalesDocument recalculate, except during removal, copying or, for most fields, creation.
 */
using System;
using DataObjects.NET;
using DataObjects.NET.Attributes;
using Alrato.Ff.Core.Exceptions;
using Alrato.Ff.Core.Services;

namespace Alrato.Ff.Core.Entities
{
	[Abstract]
	public abstract class SalesItem : Item
	{
		[BlockDeletion]
		public abstract VatGroup VatGroup { get; set; }

		public abstract decimal? UnitCost { get; set; }

		public abstract bool UnitCostIsGross { get; set; }

		public abstract decimal UnitPrice { get; set; }

		public abstract bool UnitPriceIsGross { get; }

		public abstract decimal Discount { get; set; }

		[NotPersistent]
		public virtual long VatGroupId
		{
			// 0 stands for no group. The setter's "as" cast leaves VatGroup null if the object
			// found is not a VatGroup.
			get { return VatGroup == null ? 0 : VatGroup.ID; }
			set { VatGroup = Session[value] as VatGroup; }
		}

		[BlockDeletion]
		public virtual VatCode VatCode
		{
			get
			{
				// The stored code is filled lazily. If it is null, UpdateVatCode computes and
				// stores it, and the value is then read again. That call can throw when the
				// document has no VAT zone or the line has no VAT group.
				var code = (VatCode) GetProperty("VatCode");
				if (code == null)
				{
					UpdateVatCode();
					code = (VatCode) GetProperty("VatCode");
				}
				return code;
			}
		}

		[NotPersistent]
		public virtual decimal DiscountPercent
		{
			// Discount is a fraction from 0 to 1, so 15 here stores 0.15. OnSetProperty makes
			// values outside 0 to 100 throw.
			get { return Discount*100M; }
			set { Discount = value/100M; }
		}

		protected override void OnCreate(ItemsDocument document)
		{
			// Only a SalesDocument is accepted, because the VAT and price members cast Document to
			// it.
			if (!(document is SalesDocument))
				throw new ArgumentException("document is not of type SalesDocument", "document");
			Customer documentCustomer = document.Customer;
			// A customer's options are resolved along their chain, while the company profile's
			// VatGroup is read directly. If Document is still null when VatGroup changes,
			// UpdateVatCode returns early, and the VatCode getter computes the code on first read.
			VatGroup =
				documentCustomer != null
					? documentCustomer.SalesDocumentOptions.Resolve(o => o.VatGroup)
					: document.CompanyProfile.SalesDocumentOptions.VatGroup;
			base.OnCreate(document);
		}

		/// <summary>
		/// Gets or sets the unit price without VAT calculation.
		/// </summary>
		/// <value>The unit price without VAT.</value>
		[NotPersistent]
		public virtual decimal UnitPriceNet
		{
			// Setters store the raw value plus the gross flag and convert nothing. Getters
			// convert, and since the price is non-nullable the result is unwrapped with .Value.
			get { return ((decimal?) DoVatConversion(UnitPrice, UnitPriceIsGross, VatComponent.Net)).Value; }
			set { SetUnitPrice(value, false); }
		}

		/// <summary>
		/// Gets or sets the unit price including VAT.
		/// </summary>
		/// <value>The unit price including VAT.</value>
		[NotPersistent]
		public virtual decimal UnitPriceGross
		{
			get { return ((decimal?) DoVatConversion(UnitPrice, UnitPriceIsGross, VatComponent.Gross)).Value; }
			set { SetUnitPrice(value, true); }
		}

		[NotPersistent]
		public virtual decimal UnitPriceDefault
		{
			get { return ((decimal?) DoVatConversion(UnitPrice, UnitPriceIsGross, DefaultVatMode())).Value; }
			set { SetUnitPrice(value, DefaultVatModeIsGross()); }
		}

		/// <summary>
		/// Gets or sets the unit cost without VAT calculation.
		/// </summary>
		/// <value>The unit cost without VAT.</value>
		[NotPersistent]
		public virtual decimal? UnitCostNet
		{
			get { return DoVatConversion(UnitCost, UnitCostIsGross, VatComponent.Net); }
			set { SetUnitCost(value, false); }
		}

		/// <summary>
		/// Gets or sets the unit cost including VAT.
		/// </summary>
		/// <value>The unit cost including VAT.</value>
		[NotPersistent]
		public virtual decimal? UnitCostGross
		{
			get { return DoVatConversion(UnitCost, UnitCostIsGross, VatComponent.Gross); }
			set { SetUnitCost(value, true); }
		}

		[NotPersistent]
		public virtual decimal? UnitCostDefault
		{
			get { return DoVatConversion(UnitCost, UnitCostIsGross, DefaultVatMode()); }
			set { SetUnitCost(value, DefaultVatModeIsGross()); }
		}

		private VatComponent DefaultVatMode()
		{
			return DefaultVatModeIsGross() ? VatComponent.Gross : VatComponent.Net;
		}

		private bool DefaultVatModeIsGross()
		{
			var document = (SalesDocument) Document;
			// Any VatMode other than Net counts as gross for the Default properties.
			return document.VatMode != VatMode.Net;
		}

		[NotPersistent]
		public virtual decimal UnitPriceVat
		{
			get { return ((decimal?) DoVatConversion(UnitPrice, UnitPriceIsGross, VatComponent.Vat)).Value; }
		}

		[NotPersistent]
		public virtual decimal NetTotal
		{
			get { return CalculateTotal(VatComponent.Net); }
		}

		[NotPersistent]
		public virtual decimal GrossTotal
		{
			get { return CalculateTotal(VatComponent.Gross); }
		}

		[NotPersistent]
		public virtual decimal VatTotal
		{
			get { return CalculateTotal(VatComponent.Vat); }
		}

		private decimal? DoVatConversion(decimal? value, bool isGross, VatComponent mode)
		{
			return Calc.DoVatConversion(value, isGross, mode, VatCode, ((SalesDocument) Document).VatMode);
		}

		protected virtual decimal CalculateTotal(VatComponent conversionMode)
		{
			// The discounted net amount is rounded before VAT conversion. Example: price 10,
			// quantity 3, discount 0.1 gives 27.00, which is then converted as net or gross
			// according to UnitPriceIsGross.
			decimal totalBeforeVat = Calc.RoundMoney(UnitPrice*Quantity*(1.0M - Discount));
			var converted = DoVatConversion(totalBeforeVat, UnitPriceIsGross, conversionMode);
			return converted.Value;
		}

		private void SetUnitPrice(decimal value, bool isGross)
		{
			UnitPrice = value;
			SetProtectedProperty("UnitPriceIsGross", isGross);
		}

		private void SetUnitCost(decimal? value, bool isGross)
		{
			UnitCost = value;
			SetProtectedProperty("UnitCostIsGross", isGross);
		}

		protected override void LoadFromProduct(Product product)
		{
			base.LoadFromProduct(product);
			LoadPriceFromProduct(product);
		}

		/// <summary>
		/// Loads cost and price from the specified product.
		/// </summary>
		/// <param name="product">The product.</param>
		public virtual void LoadPriceFromProduct(Product product)
		{
			// Assigning VatGroup first lets the change handler refresh the VAT code before prices
			// are set.
			if (product == null)
				throw new ArgumentNullException("product");
			VatGroup = product.VatGroup;
			UnitCost = product.UnitCost;
			UnitCostIsGross = product.UnitCostIsGross;
			decimal realPrice;
			bool isGross;
			// The price comes from the document's price list. If the list has no price for the
			// product, UnitPrice becomes 0 and UnitPriceIsGross keeps its previous value.
			if (((SalesDocument) Document).PriceList.ResolvePrice(product, out realPrice, out isGross))
			{
				UnitPrice = realPrice;
				SetProtectedProperty("UnitPriceIsGross", isGross);
			}
			else
			{
				UnitPrice = 0M;
			}
		}

		protected internal virtual void UpdateVatCode()
		{
			var document = (SalesDocument) Document;
			// A line without a document gets no code, and the stored VatCode remains unchanged.
			if (document == null)
				return;
			var vatZone = document.VatZone;
			if (vatZone == null)
				throw new NoVatZoneDefinedException(document);
			var vatGroup = VatGroup;
			if (vatGroup == null)
				throw new NoVatGroupDefinedException(this);
			// The code depends on zone, group and document date, so a VAT code chosen here is tied
			// to that date.
			SetProtectedProperty("VatCode", VatService.GetCode(vatZone, vatGroup, document.Date, false));
		}

		protected override void OnSetProperty(string name, Culture culture, object value)
		{
			if (name == "Discount")
			{
				// The bounds are inclusive: 0 and 1 pass, and 1.01 throws. The cast assumes the
				// value is a decimal.
				if ((decimal) value < 0M || (decimal) value > 1M)
					throw new ArgumentOutOfRangeException();
			}
			base.OnSetProperty(name, culture, value);
		}

		protected override void OnPropertyChanged(string name, Culture culture, object value)
		{
			if (!IsRemoving)
			{
				// VatGroup and Document changes refresh the VAT code even during creation. The
				// code updates only while the item is not being removed.
				if (name == "VatGroup" || name == "Document")
					UpdateVatCode();
				if (!IsBeingCopied)
				{
					// Quantity changes recalculate even while creating. The other listed fields
					// recalculate only after creation. No recalculation happens while the item is
					// being copied.
					if ((name == "Quantity"
					     || ( // update on: possibly required, price, discount, and VAT changes (but not while creating)
						     (name == "PossiblyRequired" || name == "UnitPrice" || name == "Discount" || name == "UnitPriceIsGross" || name == "VatGroup" || name == "VatCode")
						     && !IsCreating))
					    )
					{
						((SalesDocument) Document).Calculate();
					}
				}
			}
			base.OnPropertyChanged(name, culture, value);
		}

		protected override void OnRemove()
		{
			// The document is read before the item is removed, so it can still be recalculated
			// without the item afterwards.
			var doc = (SalesDocument) Document;
			base.OnRemove();
			if (doc != null)
				doc.Calculate();
		}

		public override Item CopyTo(ItemsDocument targetParent)
		{
			var newItem = base.CopyTo(targetParent);
			var salesItem = newItem as SalesItem;
			if (salesItem != null)
			{
				// UnitPriceIsGross has no public setter, so the copy gets it here. Because
				// property changes skip recalculation during copying, the target document is
				// recalculated once at this point. Copies that are not SalesItems are returned
				// untouched.
				salesItem.SetProtectedProperty("UnitPriceIsGross", UnitPriceIsGross);
				((SalesDocument) salesItem.Document).Calculate();
			}
			return newItem;
		}

		public override Product CreateProduct()
		{
			Product product = base.CreateProduct();
			product.UnitCost = UnitCost;
			product.UnitCostIsGross = UnitCostIsGross;
			// The price goes into the document's price-list entry for the new product, created if
			// missing, while the cost is set on the product itself.
			ProductPrice productPrice = ((SalesDocument) Document).PriceList.GetOrCreatePrice(product);
			productPrice.UnitPrice = UnitPrice;
			productPrice.UnitPriceIsGross = UnitPriceIsGross;
			return product;
		}

		protected override bool IsFieldLocked(string name)
		{
			// VatCode counts as unlocked while it is still null, so the lazy computation can write
			// it. Every other case is decided by the base class, e.g. "VatCode" with a stored
			// code, or any other field name.
			return (name != "VatCode" || GetProperty("VatCode") != null) && base.IsFieldLocked(name);
		}
	}
}
