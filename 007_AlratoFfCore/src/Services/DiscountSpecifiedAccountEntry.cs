/*
 * Holds an account entry with a cash discount kept both as a fraction and as a money amount.
 * Setting either one recalculates the other from the entry's AccountAmount, and NetAmount
 * subtracts the stored amount.
 */
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.Core.Services
{
	public class DiscountSpecifiedAccountEntry
	{
		public DiscountSpecifiedAccountEntry(IAccountEntry entry, decimal cashDiscount)
		{
			Entry = entry;
			Discount = cashDiscount;
		}

		private decimal discount;

		private decimal discountAmount;

		public IAccountEntry Entry { get; private set; }

		public string Name
		{
			get { return Entry.Name; }
		}

		public decimal TermsDiscountPercent
		{
			get
			{
				var invoice = (Invoice) Entry;
				return invoice.PaymentTerms.CashDiscountPercent;
			}
		}

		public decimal Discount
		{
			get { return discount; }
			set
			{
				discount = value;
				// An amount of 200 with Discount 0.02 stores 4.00 after rounding, so NetAmount is
				// 196.
				discountAmount = Calc.RoundMoney(Entry.AccountAmount*Discount);
			}
		}

		public decimal DiscountPercent
		{
			get { return Discount*100; }
			set { Discount = value/100; }
		}

		public decimal Amount
		{
			get { return Entry.AccountAmount; }
		}

		public decimal NetAmount
		{
			get { return Entry.AccountAmount - DiscountAmount; }
		}

		public decimal DiscountAmount
		{
			get { return discountAmount; }
			set
			{
				discountAmount = value;
				// Decimal division throws DivideByZeroException when AccountAmount is zero.
				discount = value/Entry.AccountAmount;
			}
		}
	}
}
