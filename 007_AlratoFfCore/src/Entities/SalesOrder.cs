/*
 * Sales orders create SalesOrderItem lines and can produce delivery notes and invoices holding
 * only the quantities still outstanding. Each SalesOrderItem keeps QuantityInvoiced and
 * QuantityDelivered as totals over its related invoice and delivery-note lines, recomputed when
 * those lines report a change. Defaults for messages, layout and email template are resolved per
 * customer from the sales-order settings.
 */
using System;
using DataObjects.NET.Attributes;
using DataObjects.NET;
using Alrato.Data.Entities;

namespace Alrato.Ff.Core.Entities
{
    public abstract class SalesOrder : SalesDocument
    {
        [BlockDeletion]
        [Nullable(false)]
        public abstract PaymentTerms PaymentTerms { get; set; }

        [BlockDeletion]
        public abstract Address DeliveryAddress { get; set; }

        public abstract DateTime? DeliveryDate { get; set; }

        protected override Item CreateItem()
        {
            return Session.CreateObject<SalesOrderItem>(this);
        }

        protected virtual void OnCreate(CompanyProfile companyProfile)
        {
            this.OnCreate(companyProfile, companyProfile.SalesOrderOptions.NumberSeries);
        }

        protected override string GetDefaultMessage1(Customer customer)
        {
            // The customer passed in is used, not the current Customer.
            return this.ResolveSalesOrderSetting(customer, o => o.Message1);
        }

        protected override string GetDefaultMessage2(Customer customer)
        {
            return this.ResolveSalesOrderSetting(customer, o => o.Message2);
        }

        public virtual DeliveryNote CreateDeliveryNote(NumberSeries numberSeries)
        {
            var deliveryNote = (DeliveryNote)CreateEmptyCopy(numberSeries, typeof(DeliveryNote));
            // Only the header fields are copied here; lines follow below, one for each outstanding
            // remainder.
            CopyFields(deliveryNote);

            foreach (var item in SortedItems)
            {
                var sourceItem = (SalesOrderItem)item;
                // For example, Quantity 10 with 4 delivered gives a note line of 6. Only a
                // remainder of exactly zero is skipped.
                var quantity = sourceItem.Quantity - sourceItem.QuantityDelivered;
                if (quantity == 0)
                {
                    continue;
                }

                var newItem = sourceItem.CopyTo(deliveryNote);
                newItem.Quantity = quantity;
            }

            // A separate delivery address becomes the note's Address, and the order's address
            // moves to BillingAddress.
            if (!ReferenceEquals(Address, DeliveryAddress) && DeliveryAddress != null)
            {
                deliveryNote.BillingAddress = Address;
                deliveryNote.Address = DeliveryAddress;
            }

            return deliveryNote;
        }

        public virtual Invoice CreateInvoice(NumberSeries numberSeries)
        {
            var invoice = (Invoice)CreateEmptyCopy(numberSeries, typeof(Invoice));
            CopyFields(invoice);

            foreach (var item in SortedItems)
            {
                var sourceItem = (SalesOrderItem)item;
                // Works as for delivery notes, but measured against QuantityInvoiced.
                var quantity = sourceItem.Quantity - sourceItem.QuantityInvoiced;
                if (quantity == 0)
                {
                    continue;
                }
                
                sourceItem.CopyTo(invoice).Quantity = quantity;
            }

            return invoice;
        }

        public override DocumentLayout GetDefaultDocumentLayout(Customer customer)
        {
            return this.ResolveSalesOrderSetting(customer, o => o.Layout);
        }

        public override EmailTemplate GetDefaultEmailTemplate(Customer customer)
        {
            return this.ResolveSalesOrderSetting(customer, o => o.EmailTemplate);
        }
    }

    public abstract class SalesOrderItem : SalesItem
    {
        public abstract decimal QuantityInvoiced { get; }

        public abstract decimal QuantityDelivered { get; }

        /// <summary>
        /// A PossiblyRequired line adds 0 to the order total.
        /// </summary>
        protected override decimal CalculateTotal(VatComponent conversionMode)
        {
            if (PossiblyRequired)
            {
                return 0;
            }

            return base.CalculateTotal(conversionMode);
        }

        public virtual void UpdateOutstanding()
        {
            // Totals are rebuilt from zero on each call, so repeated calls never double count. For
            // example, invoice lines of 3 and 2 and a delivery line of 4 give 5 invoiced and 4
            // delivered; other related types are ignored.
            var qi = 0m;
            var qd = 0m;

            foreach (Item related in RelatedItems)
            {
                if (related is InvoiceItem)
                {
                    qi += related.Quantity;
                }
                else if (related is DeliveryNoteItem)
                {
                    qd += related.Quantity;
                }
            }

            // Both totals are read-only properties, so they are written through the protected
            // setter.
            this.SetProtectedProperty("QuantityInvoiced", qi);
            this.SetProtectedProperty("QuantityDelivered", qd);
        }
        public abstract bool PossiblyRequired { get; set; }

        /// <summary>
        /// The two totals are never locked, so they can still be recomputed once other fields are.
        /// </summary>
        protected override bool IsFieldLocked(string name)
        {
            return base.IsFieldLocked(name) && name != "QuantityDelivered" && name != "QuantityInvoiced";
        }
    }
}
