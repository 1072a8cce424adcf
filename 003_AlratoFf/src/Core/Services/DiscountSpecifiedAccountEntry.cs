/*
 * Pairs an account entry with a cash discount and keeps the discount in two linked forms: a
 * fraction of the entry's AccountAmount and a money amount. Setting either form through its
 * property recalculates the other. The percent and net views are derived from these stored values
 * and the live entry amount.
 */
namespace Alrato.Ff.Core.Services
{
    public class DiscountSpecifiedAccountEntry
    {
        /// <summary>
        /// Written only by the Discount and DiscountAmount setters, which update both fields
        /// together so they stay in step.
        /// </summary>
        private decimal discount;
        private decimal discountAmount;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DiscountSpecifiedAccountEntry(Alrato.Ff.Core.Entities.IAccountEntry entry, decimal cashDiscount)
        {
            // Entry must be assigned first, because the Discount setter reads Entry.AccountAmount
            // to compute the amount.
            Entry = entry;
            Discount = cashDiscount;
        }

        public Alrato.Ff.Core.Entities.IAccountEntry Entry { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] private set; }

        public string Name
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return Entry.Name; }
        }

        public decimal TermsDiscountPercent
        {
            // Casts Entry to Invoice, so for any other IAccountEntry this getter throws
            // InvalidCastException.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return ((Alrato.Ff.Core.Entities.Invoice)Entry).PaymentTerms.CashDiscountPercent; }
        }

        public decimal Discount
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return discount; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                discount = value;
                // Example: AccountAmount 1000 and Discount 0.02 give 20, passed through
                // Calc.RoundMoney. NetAmount is then 980 and DiscountPercent is 2.
                discountAmount = Calc.RoundMoney(Entry.AccountAmount * Discount);
            }
        }

        public decimal DiscountPercent
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return Discount * 100m; }
            // A percent is stored as a fraction: 2.5 becomes 0.025, which then sets the amount
            // through the Discount setter.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { Discount = value / 100m; }
        }

        public decimal Amount
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return Entry.AccountAmount; }
        }

        public decimal NetAmount
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return Entry.AccountAmount - DiscountAmount; }
        }

        public decimal DiscountAmount
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return discountAmount; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                discountAmount = value;
                // The amount is stored as given, without RoundMoney, and the fraction is derived
                // from it: 15 on 1000 gives 0.015. An AccountAmount of zero makes this decimal
                // division throw DivideByZeroException.
                discount = value / Entry.AccountAmount;
            }
        }
    }
}
