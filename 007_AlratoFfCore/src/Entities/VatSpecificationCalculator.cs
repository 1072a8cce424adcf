/*
 * Two stateless singleton strategies sum sales items into one VAT-code amount, then apply a
 * discount fraction with money rounding. AddItem must run for each item before AddDiscountAndRound
 * runs once, since the normal strategy computes VAT only in that last step. The deprecated
 * strategy sums and scales each item's own net and VAT totals.
 */
namespace Alrato.Ff.Core.Entities
{
    internal abstract class VatSpecificationCalculator
    {
        public abstract void AddItem(VatSpecifiedAmount amount, SalesItem item, VatMode vatMode);

        public abstract void AddDiscountAndRound(VatSpecifiedAmount amount, decimal discount, VatMode vatMode);
    }

    internal class DeprecatedSpecificationCalculator : VatSpecificationCalculator
    {
        private static readonly VatSpecificationCalculator instance = new DeprecatedSpecificationCalculator();

        public static VatSpecificationCalculator Instance
        {
            get { return instance; }
        }

        public override void AddItem(VatSpecifiedAmount amount, SalesItem item, VatMode vatMode)
        {
            amount.Net += item.NetTotal;
            amount.Vat += item.VatTotal;
        }

        public override void AddDiscountAndRound(VatSpecifiedAmount amount, decimal discount, VatMode vatMode)
        {
            amount.Net = Calc.RoundMoney(amount.Net * (1 - discount));
            amount.Vat = Calc.RoundMoney(amount.Vat * (1 - discount));
        }
    }

    internal class NormalVatSpecificationCalculator : VatSpecificationCalculator
    {
        private static readonly VatSpecificationCalculator instance = new NormalVatSpecificationCalculator();

        public static VatSpecificationCalculator Instance
        {
            get { return instance; }
        }

        public override void AddItem(VatSpecifiedAmount amount, SalesItem item, VatMode vatMode)
        {
            // In gross mode Net briefly holds the gross total, which AddDiscountAndRound later
            // splits into net and VAT.
            amount.Net += ((vatMode == VatMode.Gross) ? item.GrossTotal : item.NetTotal);
        }

        public override void AddDiscountAndRound(VatSpecifiedAmount amount, decimal discount, VatMode vatMode)
        {
            if (vatMode == VatMode.Gross)
            {
                amount.Net = Calc.RoundMoney(amount.Net * (1 - discount));
                // Example: gross 125 with discount 0.2 rounds to 100; with Rate 0.25, VAT is 100 /
                // 1.25 * 0.25 = 20 and Net becomes 80.
                amount.Vat = Calc.RoundMoney(amount.Net / (amount.VatCode.Rate + 1) * amount.VatCode.Rate);
                amount.Net = amount.Net - amount.Vat;
            }
            else
            {
                amount.Net = Calc.RoundMoney(amount.Net * (1 - discount));
                amount.Vat = Calc.RoundMoney(amount.Net * amount.VatCode.Rate);
            }
        }
    }
}
