/*
 * Sales line with a settable VAT group, discount and net and gross unit prices, plus a read-only
 * VAT code, unit VAT and totals.
 */
namespace Alrato.Ff.App.Api
{
    public interface ISalesItem : IItem
    {
        IVatGroup VatGroup { get; set; }

        IVatCode VatCode { get; }

        decimal Discount { get; set; }

        decimal UnitPriceNet { get; set; }

        decimal UnitPriceGross { get; set; }

        decimal UnitPriceVat { get; }

        decimal NetTotal { get; }

        decimal GrossTotal { get; }

        decimal VatTotal { get; }
    }
}
