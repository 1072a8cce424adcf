/*
 * Invoice lines make their source sales-order line recount invoiced and delivered quantities
 * whenever their Quantity or Source changes.
 */
namespace Alrato.Ff.Core.Entities
{
    public abstract class InvoiceItem : SalesItem
    {
        protected override void OnPropertyChanged(string name, DataObjects.NET.Culture culture, object value)
        {
            if (Source is SalesOrderItem)
            {
                if (name == "Quantity" || name == "Source")
                {
                    ((SalesOrderItem)Source).UpdateOutstanding();
                }
            }
            base.OnPropertyChanged(name, culture, value);
        }
    }
}
