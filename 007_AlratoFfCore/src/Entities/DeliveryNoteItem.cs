/*
 * Delivery-note lines make their source sales-order line recount its outstanding quantities when
 * Quantity or Source changes, and reprice copies made into sales documents.
 */
namespace Alrato.Ff.Core.Entities
{
    public abstract class DeliveryNoteItem : Item
    {
        protected override void OnPropertyChanged(string name, DataObjects.NET.Culture culture, object value)
        {
            // Recounting only happens when the line came from a sales order; other sources are
            // left alone.
            if (Source is SalesOrderItem)
            {
                if (name == "Quantity" || name == "Source")
                {
                    ((SalesOrderItem)Source).UpdateOutstanding();
                }
            }
            base.OnPropertyChanged(name, culture, value);
        }
        public override Item CopyTo(ItemsDocument targetParent)
        {
            Item result = base.CopyTo(targetParent);
            // A copy that is a SalesItem takes its price from the product; a line without a
            // product keeps what base.CopyTo carried over.
            if (result is SalesItem && Product != null)
            {
                ((SalesItem)result).LoadPriceFromProduct(Product);
            }
            return result;
        }
    }
}
