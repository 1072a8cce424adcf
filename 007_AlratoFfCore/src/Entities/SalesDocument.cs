namespace Alrato.Ff.Core.Entities
{
	using System;
	using System.Collections.Generic;

	using DataObjects.NET;
	using DataObjects.NET.Attributes;
	using Alrato.Common;
	using Alrato.Common;
	using Alrato.Data;
	using Alrato.Data.Entities;
	using Alrato.Data;
	using Alrato.Ff.Core.Exceptions;
	using Alrato.Ff.Core.Exceptions;
	using Alrato.Ff.Core;
	using Alrato.Ff.Core.Services;
	using PerpetuumSoft.Reporting.Services;
	using PerpetuumSoft.Reporting.Services.Emailing;
    using Alrato.Common.Exceptions;
	

	/// <summary>
	/// Represents a sales document.
	/// </summary>
	[Abstract]
	public abstract class SalesDocument : ItemsDocument
	{
		/// <summary>
		/// Gets the net total before discount.
		/// </summary>
		/// <value>The net total before discount.</value>
		public abstract decimal NetTotalBeforeDiscount { get; }

		/// <summary>
		/// Gets the net total.
		/// </summary>
		/// <value>The net total.</value>
		public abstract decimal NetTotal { get; }

		/// <summary>
		/// Gets the VAT total.
		/// </summary>
		/// <value>The VAT total.</value>
		public abstract decimal VatTotal { get; }

		/// <summary>
		/// Gets the gross total before discount.
		/// </summary>
		/// <value>The gross total before discount.</value>
		public abstract decimal GrossTotalBeforeDiscount { get; }

		/// <summary>
		/// Gets the gross total.
		/// </summary>
		/// <value>The gross total.</value>
		public abstract decimal GrossTotal { get; }

		/// <summary>
		/// Gets or sets the rounding mode. 
		/// </summary>
		/// <value>Should be set to <see cref="Alrato.Ff.Core.Entities.RoundingMode.None"/> for backward compatibility.</value>
		public abstract RoundingMode RoundingMode { get; set; }

		/// <summary>
		/// Gets the rounded total.
		/// </summary>
		public abstract decimal RoundedTotal { get; }

		/// <summary>
		/// Gets the rounding amount.
		/// </summary>
		public abstract decimal RoundingAmount { get; }

	    /// <summary>
	    /// Gets the discount. 1 = 100%
	    /// </summary>
	    /// <value>The discount.</value>
		public abstract decimal Discount { get; set; }

	    /// <summary>
		/// Gets a distinct <see cref="Alrato.Ff.Core.Entities.VatGroup"/> for all items of the document.
		/// </summary>
		/// <value>The distinct <see cref="Alrato.Ff.Core.Entities.VatGroup"/>. Null if the items have different VAT groups.</value>
		[BlockDeletion]
		public abstract VatGroup DistinctVatGroup { get; }

		/// <summary>
		/// Gets or sets the VAT zone.
		/// </summary>
		/// <value>The VAT zone.</value>
		[BlockDeletion]
		public abstract VatZone VatZone { get; set; }

		/// <summary>
		/// Gets or sets the currency.
		/// </summary>
		/// <value>The currency.</value>
		[BlockDeletion]
		[Nullable(false)]
		public abstract Currency Currency { get; set; }

		/// <summary>
		/// Gets or sets the VAT mode.
		/// </summary>
		/// <value>The VAT mode.</value>
		public abstract VatMode VatMode { get; set; }

		#region Overrides

		protected override void OnCreate(Entities.CompanyProfile companyProfile, NumberSeries numberSeries)
		{
			base.OnCreate(companyProfile, numberSeries);
		    VatMode = companyProfile.SalesDocumentOptions.VatModeResolved;
		    VatZone = companyProfile.SalesDocumentOptions.VatZoneResolved;
		    Currency = companyProfile.SalesDocumentOptions.Currency;
		    Discount = companyProfile.SalesDocumentOptions.DiscountResolved;
			RoundingMode = companyProfile.SalesDocumentOptions.RoundingMode.GetValueOrDefault();
			if (Type.Fields["PaymentTerms"] != null)
			{
				SetProperty("PaymentTerms", companyProfile.InvoiceOptions.PaymentTermsResolved.GetSnapshot());
			}
		}

		#endregion

		#region Fields

		int vatSpecificationCacheVersionId;
		List<VatSpecifiedAmount> vatSpecificationCache;
		bool suspendCalculation;

		#endregion

		#region Methods

		/// <summary>
		/// Recomputes every stored total from the items. Returns at once while suspendCalculation
		/// is set, so bulk item updates can run first and trigger a single recalculation
		/// afterwards.
		/// </summary>
		protected internal virtual void Calculate()
		{
			if (suspendCalculation)
				return;

			// calculate 
			decimal netTotalBeforeCalc = 0.00m;
			decimal grossTotalBeforeCalc = 0.00m;
			decimal netTotalCalc = 0.00m;
			decimal vatTotalCalc = 0.00m;

			bool severalVatGroups = false;
			VatGroup distinctVatGroup = null;

			// Drops the cached VAT specification so the VatSpecification read below rebuilds it
			// from the current items.
			vatSpecificationCache = null;
			((DataObjects.NET.DataObjectCollection)Items).Preload();
			// True when the document carries VAT. In NoVat mode the distinct VAT group is never
			// tracked and the VAT total stays zero.
			bool filterNoVatMode = (VatMode != VatMode.NoVat);
			foreach (SalesItem si in Items)
			{
				netTotalBeforeCalc += si.NetTotal;
				grossTotalBeforeCalc += si.GrossTotal;

				// calc distinct VatGroup
				if (filterNoVatMode && !severalVatGroups)
				{
					VatGroup vatGroup = si.VatGroup;
					if (distinctVatGroup == null)
						distinctVatGroup = vatGroup;
					else if (distinctVatGroup != vatGroup) // distinct VatGroup
						severalVatGroups = true;
				}
			}

			if (filterNoVatMode)
			{
				// With VAT, the net and VAT totals come from the per-code specification, where
				// discount and rounding have already been applied per VAT code, not from the plain
				// item sums.
				foreach (VatSpecifiedAmount vsa in VatSpecification)
				{
					netTotalCalc += vsa.Net;
					vatTotalCalc += vsa.Vat;
				}
			}
			else // no VAT
			{
				// Without VAT the discount applies to the whole net sum. Example: 200.00 net with
				// discount 0.1 gives 180.00.
				netTotalCalc = Calc.RoundMoney(netTotalBeforeCalc * (1.00m - Discount));
			}

			SetProtectedProperty("NetTotalBeforeDiscount", netTotalBeforeCalc);
			SetProtectedProperty("GrossTotalBeforeDiscount", grossTotalBeforeCalc);
			SetProtectedProperty("NetTotal", netTotalCalc);
			SetProtectedProperty("VatTotal", vatTotalCalc);
			// Gross is taken from the post-discount net and VAT, so it can differ from
			// GrossTotalBeforeDiscount by more than the discount because of per-code rounding.
			SetProtectedProperty("GrossTotal", netTotalCalc + vatTotalCalc);
			// Reads GrossTotal after it was set just above; this statement must stay after the
			// GrossTotal assignment.
			SetProtectedProperty("RoundedTotal", Calc.RoundMoney(GrossTotal, RoundingMode));
			SetProtectedProperty("RoundingAmount", Calc.GetRoundingAmount(GrossTotal, RoundingMode));
			// Null when the items have more than one VAT group, when there are no items, or in
			// NoVat mode.
			SetProtectedProperty("DistinctVatGroup", severalVatGroups ? null : distinctVatGroup);
		}

		#endregion

		#region VatSpecification

		/// <summary>
		/// Gets the VAT specification.
		/// </summary>
		[NotPersistent]
		public virtual IList<VatSpecifiedAmount> VatSpecification
		{
			get
			{
				// The cache is valid only for the VersionID it was built at; any change to the
				// document produces a new version and forces a rebuild.
				if (vatSpecificationCache == null || vatSpecificationCacheVersionId != VersionID)
				{
					Dictionary<long, VatSpecifiedAmount> dict = new Dictionary<long, VatSpecifiedAmount>(2);
					VatMode vatMode = VatMode;
					if (vatMode != VatMode.NoVat)
					{
						((DataObjects.NET.DataObjectCollection)Items).Preload();
						// Documents flagged RoundVatOnEachSalesItem keep the per-item rounding
						// calculator. Copy removes that flag, so copies use the normal calculator.
						VatSpecificationCalculator calculator = (Options & VoucherOptions.RoundVatOnEachSalesItem) != 0 ? DeprecatedSpecificationCalculator.Instance : NormalVatSpecificationCalculator.Instance;
						
						VatSpecifiedAmount vsa;
						long vatCodeId;
						foreach (SalesItem si in Items)
						{
							vatCodeId = si.VatCode.ID;
							// One amount per VAT code ID; items sharing a code accumulate into the
							// same entry.
							if (!dict.TryGetValue(vatCodeId, out vsa))
								dict.Add(vatCodeId, vsa = new VatSpecifiedAmount(si.VatCode));
							calculator.AddItem(vsa, si, vatMode);
						}

						decimal discount = Discount;
						// Discount and rounding are applied once per VAT code, after all items are
						// summed, not per item.
						foreach (VatSpecifiedAmount vsa2 in dict.Values)
							calculator.AddDiscountAndRound(vsa2, discount, vatMode);
					}
					// In NoVat mode an empty list is cached, so callers see no VAT lines.
					vatSpecificationCacheVersionId = VersionID;
					vatSpecificationCache = new List<VatSpecifiedAmount>(dict.Values);
				}
				return vatSpecificationCache;
			}
		}

		#endregion

		#region Additional Members

		[NotPersistent]
		public virtual PriceList PriceList
		{
			get
			{
				return ResolveSalesDocumentSetting(Customer, o => o.PriceList);
			}
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Handles changes of customer.
		/// </summary>
		/// <param name="newCustomer">The new customer.</param>
		protected override void OnChangeCustomer(Customer newCustomer)
		{
			// set vat zone
			VatZone = ResolveSalesDocumentSetting(newCustomer, o => o.VatZone);

			// The old Customer is still in place above this call and is read after it as well, so
			// each setting below is compared against the old customer's default.
			base.OnChangeCustomer(newCustomer);

			// set Currency
			if (ResolveSalesDocumentSetting(Customer, o => o.Currency) == Currency)
				Currency = ResolveSalesDocumentSetting(newCustomer, o => o.Currency);

		    if (ResolveSalesDocumentSetting(Customer, o => o.VatMode) == VatMode)
		        VatMode = ResolveSalesDocumentSetting(newCustomer, o => o.VatMode) ?? VatMode.Net;
			if (ResolveSalesDocumentSetting(Customer, o => o.Discount) == Discount)
				Discount = ResolveSalesDocumentSetting(newCustomer, o => o.Discount) ?? 0.0M;
			if (ResolveSalesDocumentSetting(Customer, o => o.RoundingMode) == RoundingMode)
				RoundingMode = ResolveSalesDocumentSetting(newCustomer, o => o.RoundingMode) ?? RoundingMode.None;

			if (Type.Fields["PaymentTerms"] != null)
			{
				PaymentTerms pt = (PaymentTerms)GetProperty("PaymentTerms");
				// Only a read-only snapshot whose origin is the old customer's terms is replaced.
				if (pt.IsReadOnly && pt.Original == ResolveInvoiceSetting(Customer, o => o.PaymentTerms))
				{
					SetProperty("PaymentTerms", ResolveInvoiceSetting(newCustomer, o => o.PaymentTerms).GetSnapshot());
				}
			}

			if (Type.Fields["DeliveryAddress"] != null)
			{
				Address address = (Address)GetProperty("DeliveryAddress");
				// The delivery address is reset when it belongs to another owner; it becomes null
				// when the new customer has none.
				if (address == null || address.Owner != newCustomer)
				{
					address = newCustomer == null || newCustomer.DeliveryAddress == null ? null : newCustomer.DeliveryAddress.GetSnapshot();
					SetProperty("DeliveryAddress", address);
				}
			}
		}

		protected override void OnSetProperty(string name, Culture culture, object value)
		{
			if (name == "Discount")
			{
				// Discount is a fraction: 0 is none and 1 is 100%.
				if ((decimal)value < 0 || (decimal)value > 1)
					throw new ArgumentOutOfRangeException();
			}

			// Snapshot checks are skipped while removing, so fields can be cleared during
			// deletion.
			if (!IsRemoving)
			{
				if (name == "PaymentTerms")
				{
					// Payment terms must always be a snapshot and can never be null; delivery
					// address may be null.
					if (value == null || !((PaymentTerms)value).IsSnapshot)
						throw new InvalidOperationException("The payment terms is not a snapshot");
				}

				if (name == "DeliveryAddress")
				{
					if (value != null && !((Address)value).IsSnapshot)
						throw new InvalidOperationException("The delivery address is not a snapshot");
				}
			}

			base.OnSetProperty(name, culture, value);
		}

		#region IDataObject Members

		/// <summary>
		/// Copies this entity.
		/// </summary>
		/// <param name="numberSeries">The number series to assign number series from.</param>
		/// <param name="keepRelation">If <c>true</c>, will be copied with <see cref="Document.RelatedDocument"/>.</param>
		/// <returns></returns>
		public override Entities.Document Copy(NumberSeries numberSeries, bool keepRelation)
		{
			SalesDocument doc = (SalesDocument)base.Copy(numberSeries, keepRelation);
			// The copy drops the per-item VAT rounding flag and is recalculated, so its totals can
			// differ from the source document's.
			doc.RemoveOption(VoucherOptions.RoundVatOnEachSalesItem);
			doc.Calculate();
			return doc;
		}

		#endregion

		#region virtual members

		/// <summary>
		/// Is called when a property has been changed
		/// </summary>
		protected override void OnPropertyChanged(string name, Culture culture, object value)
		{
			if (!IsRemoving)
			{
				if (name == "VatZone" || name == "Date")
				{
					// Each UpdateVatCode call would otherwise recalculate the whole document;
					// calculation is suspended during the loop and run once after it.
					suspendCalculation = true;
					try
					{
						foreach (Item it in Items)
							((SalesItem)it).UpdateVatCode();
					}
					finally
					{
						// Reset in finally, so an exception from an item cannot leave calculation
						// disabled.
						suspendCalculation = false;
					}
					Calculate();
				}

				if (name == "Discount" || name == "VatMode" || name == "Currency" || name == "RoundingMode")
					Calculate();

				// Changing the address or the customer re-resolves the VAT zone, which in turn
				// triggers the VatZone branch above on its next change.
				if (name == "Address" || name == "Customer")
					VatZone = ResolveVatZone();
			}

			base.OnPropertyChanged(name, culture, value);
		}

		protected virtual VatZone ResolveVatZone()
		{
			// Order of precedence: delivery address zone, then document address zone, then the
			// customer or company setting.
			if (Type.Fields["DeliveryAddress"] != null)
			{
				Address da = (Address)GetProperty("DeliveryAddress");
				if (da != null)
					if (da.VatZone != null)
						return da.VatZone;
			}
			VatZone vz = Address == null ? null : Address.VatZone;
			if (vz == null)
				vz = ResolveSalesDocumentSetting(Customer, o => o.VatZone);
			return vz;
		}

		#endregion

		/// <summary>
		/// Appends new item to the document.
		/// </summary>
		/// <returns></returns>
		public virtual SalesItem AppendNewItem()
		{
			return (SalesItem)base.AppendNewItem();
		}

		/// <summary>
		/// Inserts new item to the document.
		/// </summary>
		/// <param name="index">the index to insert at.</param>
		/// <returns></returns>
		public virtual SalesItem InsertNewItem(int index)
		{
			return (SalesItem)base.InsertNewItem(index);
		}

		#endregion
	}
}
