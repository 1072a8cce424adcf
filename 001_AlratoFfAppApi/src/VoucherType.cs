/*
 * Kinds of voucher, covering sales documents as well as payment, correction and cash discount
 * entries.
 */
namespace Alrato.Ff.App.Api
{
    public enum VoucherType
    {
        Invoice,
        CreditNote,
        SalesOrder,
        Quote,
        DeliveryNote,
        Reminder,
        Payment,
        Correction,
        CashDiscount
    }
}
