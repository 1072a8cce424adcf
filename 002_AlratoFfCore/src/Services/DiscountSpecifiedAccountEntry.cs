/*
 * Pairs an account entry with a cash discount and keeps the discount fraction and the rounded
 * discount amount in step. Setting either one recomputes the other from Entry.AccountAmount, and
 * NetAmount subtracts the stored amount.
 */
using System.Runtime.CompilerServices;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.Core.Services
{
  public class DiscountSpecifiedAccountEntry
  {
    private            decimal        discount;
    private            decimal        discountAmount;
    private IAccountEntry entry;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public DiscountSpecifiedAccountEntry([NotNull] IAccountEntry entry, decimal cashDiscount)
    {
      // Entry is assigned before Discount because the Discount setter reads Entry.AccountAmount to
      // derive the amount.
      Entry    = entry;
      Discount = cashDiscount;
    }

    public IAccountEntry Entry
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return entry; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      private set { entry = value; }
    }

    public string Name
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return Entry.Name; }
    }

    /// <summary>
    /// Casts the entry to Invoice, so it throws InvalidCastException for any other IAccountEntry.
    /// </summary>
    public decimal TermsDiscountPercent
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return (( Invoice )Entry).PaymentTerms.CashDiscountPercent; }
    }

    public decimal Discount
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return discount; }
      // Example: AccountAmount 200 and Discount 0.02 give discountAmount RoundMoney(4.00) = 4.00,
      // DiscountPercent 2 and NetAmount 196.
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        discount       = value;
        discountAmount = Calc.RoundMoney(Entry.AccountAmount * Discount);
      }
    }

    public decimal DiscountPercent
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return Discount * 100; }
      // Setting 2.5 stores Discount 0.025, which also recomputes the discount amount.
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { Discount = value / 100; }
    }

    public decimal Amount
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return Entry.AccountAmount; }
    }

    public decimal NetAmount
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return Entry.AccountAmount - DiscountAmount; }
    }

    public decimal DiscountAmount
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return discountAmount; }
      // The fraction is stored unrounded: 3 on an AccountAmount of 200 gives 0.015. An
      // AccountAmount of zero makes the decimal division throw DivideByZeroException.
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        discountAmount = value;
        discount       = value / Entry.AccountAmount;
      }
    }
  }
}
