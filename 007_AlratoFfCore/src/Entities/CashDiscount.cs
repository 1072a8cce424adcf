using System.Collections.Generic;
using DataObjects.NET;
using DataObjects.NET.Attributes;
using Alrato.Ff.Core;
using Alrato.Data.Entities;

namespace Alrato.Ff.Core.Entities
{
	/// <summary>
	/// Represents a cash discount having the specification in <see cref="Items"/>.
	/// </summary>
	public abstract class CashDiscount : SimpleAccountEntry, ITurnoverEntry
	{
		/// <summary>
		/// Gets the invoice for which this instance defined the corresponding <see cref="CashDiscount">cash discount</see>.
		/// </summary>
		/// <value>The invoice.</value>
		[BlockDeletion]
		public abstract Invoice Invoice { get; }

		/// <summary>
		/// Gets the document status of this instance.
		/// </summary>
		/// <value>The status.</value>
		/// <remarks>Cash discounts are ever in <see cref="DocumentStatus.Sent">sent</see> status when created.</remarks>
		public abstract DocumentStatus Status { get; }

		/// <summary>
		/// Gets the <see cref="VatZone"/> for this instance.
		/// </summary>
		/// <value>The <see cref="VatZone"/>.</value>
		/// <remarks>Initial value of this property equals to the <see cref="VatZone"/> of the corresponding <see cref="Invoice"/>.</remarks>
		[BlockDeletion]
		public abstract VatZone VatZone { get; }

		/// <summary>
		/// Gets the <see cref="VatMode"/> for this instance.
		/// </summary>
		/// <value>The <see cref="VatMode"/>.</value>
		/// <remarks>Initial value of this property equals to the <see cref="VatMode"/> of the corresponding <see cref="Invoice"/>.</remarks>
		public abstract VatMode VatMode { get; }

		/// <summary>
		/// Gets a value of this instance used for turnover calculation of counting amounts resulting in net values.
		/// </summary>
		/// <value>The turnover net amount.</value>
		/// <remarks>Turnover net amount is always <see cref="AccountAmount">account amount</see> less <see cref="TurnoverVat"/>.</remarks>
		public abstract decimal TurnoverNet { get; }

		/// <summary>
		/// Gets a value of this instance used for turnover calculation of counting amounts resulting in vat values.
		/// </summary>
		/// <value>The turnover vat amount.</value>
		/// <remarks>Turnover vat amount is always 0 or sum of <see cref="CashDiscountItem.Vat"/> items.</remarks>
		public abstract decimal TurnoverVat { get; }

		/// <summary>
		/// Gets a value of this instance used for turnover calculation of counting gross values.
		/// </summary>
		/// <value>The turnover gross amount.</value>
		/// <remarks>Turnover gross amount is always <see cref="AccountAmount">account amount</see>.</remarks>
		public abstract decimal TurnoverGross { get; }

		/// <summary>
		/// Gets the collection of cash discount items.
		/// </summary>
		/// <value>The items.</value>
		[PairTo(typeof(CashDiscountItem), "Parent")]
		[Contained]
		public abstract DataObjectCollection<CashDiscountItem> Items { get; }

		/// <summary>
		/// Gets a sequence of <see cref="VatSpecifiedAmount">VAT specified amounts</see> representing the <see cref="CashDiscountItem">items</see> specification.
		/// </summary>
		/// <value>The <see cref="VatSpecifiedAmount"/> sequence.</value>
		[NotPersistent]
		public virtual IList<VatSpecifiedAmount> VatSpecification
		{
			get
			{
				// A VAT zone is required even though the items carry their own amounts, because it
				// is passed to each item for validation.
				if(VatZone == null)
					throw new Exceptions.NoVatZoneDefinedException(this);

				List<VatSpecifiedAmount> specification = new List<VatSpecifiedAmount>(Items.Count);
				foreach (CashDiscountItem item in Items)
					specification.Add(item.GetVatSpecifiedAmount(VatZone, Date));
				return specification;
			}
		}

		/// <summary>
		/// Raises the <see cref="EntityBase.Create">DO.NET Create event</see>.
		/// </summary>
		/// <exception cref="ArgumentNullException">The given <paramref name="invoice">invoice</paramref> is <see langword="null"/>.</exception>
		protected virtual void OnCreate(Invoice invoice, decimal grossDiscount)
		{
			if(invoice == null)
				throw new System.ArgumentNullException("invoice");

			Customer customer = invoice.Customer;
			// The customer is taken from the invoice, so an invoice without a customer fails here
			// with an exception.
			OnCreate_Common(customer, customer.CompanyProfile.CashDiscountNumberSeries);

			SetProtectedProperty("Status", DocumentStatus.Sent);
			SetProtectedProperty("Invoice", invoice);
			SetProtectedProperty("VatZone", invoice.VatZone);
			SetProtectedProperty("VatMode", invoice.VatMode);
			Date = invoice.Date;

			// Amounts are computed as positive discount values and then stored negated, because a
			// cash discount reduces the account.
			decimal grossNet = 0, grossVat = 0;
			if(invoice.VatMode == VatMode.NoVat)
				grossNet = Calc.RoundMoney(grossDiscount);
			else
			{
				// Each VAT code gets the same share of the invoice. For example, a discount of 20
				// on a gross total of 1000 gives a ratio of 0.02. A zero gross total divides by
				// zero.
				decimal ratio = grossDiscount/invoice.GrossTotal;
				IList<VatSpecifiedAmount> specification = invoice.VatSpecification;

				for(int i = 0; i < specification.Count; i++)
				{
					decimal net, vat;
					// The last VAT code takes the remainder rather than its own ratio share, so
					// rounding differences land there and the item totals add up exactly to
					// grossDiscount.
					if(i == specification.Count - 1)
					{
						VatCode vatCode = specification[i].VatCode;
						// Example: a discount of 20.00 with 15.73 already split across earlier
						// codes leaves 4.27 gross for the last code, which is then divided into
						// VAT and net.
						decimal gross = grossDiscount - grossNet - grossVat;
						vat = Calc.RoundMoney(vatCode.GrossToVat(gross));
						net = Calc.RoundMoney(gross - vat);
					}
					else
					{
						net  = Calc.RoundMoney(specification[i].Net*ratio);
						vat  = Calc.RoundMoney(specification[i].Vat*ratio);
					}

					// Items are stored negative, matching the negated turnover amounts below.
					Create.CashDiscountItem(this, specification[i].VatCode, -net, -vat);

					grossNet += net;
					grossVat += vat;
				}
			}

			SetProtectedProperty("TurnoverNet", -grossNet);
			SetProtectedProperty("TurnoverVat", -grossVat);
			// Gross is the sum of the rounded net and VAT, so it always equals the total of the
			// items, not the unrounded input.
			SetProtectedProperty("TurnoverGross", -grossNet - grossVat);
			SetProtectedProperty("AccountAmount", TurnoverGross);
		}

		/// <summary>
		/// Gets the name of the instance.
		/// </summary>
		/// <value> The name of the instance.</value>
		public override string Name
		{
            // Shows invoice number 0 when the invoice is null.
            get { return string.Format(Properties.Resources.CashDiscountName, Number, (Invoice == null)?0:Invoice.Number); }
		}
	}
}
