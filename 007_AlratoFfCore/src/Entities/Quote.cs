/*
 * Quotes are sales documents with payment terms, a delivery address and date, and a validity
 * period in days. They can be turned into a sales order, invoice or delivery note, with their
 * content copied over. QuoteStatus and the document status are kept in step in both directions by
 * the property and status handlers. DaysValid, messages, layout and email template defaults are
 * resolved per customer from the quote settings.
 */
using System;
using DataObjects.NET;
using DataObjects.NET.Attributes;
using Alrato.Data.Entities;

namespace Alrato.Ff.Core.Entities
{
    public abstract class Quote : SalesDocument
    {
        [BlockDeletion]
        [Nullable(false)]
        public abstract PaymentTerms PaymentTerms { get; set; }

        public abstract QuotesStatus QuoteStatus { get; set; }

        [BlockDeletion]
        public abstract Address DeliveryAddress { get; set; }

        public abstract DateTime? DeliveryDate { get; set; }

        public abstract int? DaysValid { get; set; }

        /// <summary>
        /// Derived from Date plus DaysValid, so 30 gives Date plus 30 days. The setter stores whole
        /// days, so 10.5 days after Date stores 10, and null clears DaysValid.
        /// </summary>
        [NotPersistent]
        public virtual DateTime? ValidUntil
        {
            get { return (DaysValid != null) ? Date.AddDays(DaysValid.Value) : (DateTime?)null; }
            set { DaysValid = (value != null) ? value.Value.Subtract(Date).Days : (int?)null; }
        }

        /// <summary>
        /// Takes the number series from the company's quote options.
        /// </summary>
        protected virtual void OnCreate(CompanyProfile companyProfile)
        {
            this.OnCreate(companyProfile, companyProfile.QuoteOptions.NumberSeries);
        }

        protected override void OnCreate(CompanyProfile companyProfile, NumberSeries numberSeries)
        {
            base.OnCreate(companyProfile, numberSeries);
            // DaysValid starts at the value resolved for the current Customer.
            this.DaysValid = this.ResolveQuoteSetting(Customer, o => o.DaysValid);
        }

        protected override void OnChangeCustomer(Customer newCustomer)
        {
            base.OnChangeCustomer(newCustomer);

            // DaysValid is replaced only while it still equals the old customer's default; a value
            // that differs from it is kept across the change.
            var daysValid = this.ResolveQuoteSetting(Customer, o => o.DaysValid);
            if (daysValid == DaysValid)
            {
                DaysValid = this.ResolveQuoteSetting(newCustomer, o => o.DaysValid);
            }
        }

        protected override string GetDefaultMessage1(Customer customer)
        {
            // The customer passed in is used, not the current Customer.
            return this.ResolveQuoteSetting(customer, o => o.Message1);
        }

        protected override string GetDefaultMessage2(Customer customer)
        {
            return this.ResolveQuoteSetting(customer, o => o.Message2);
        }

        /// <summary>
        /// CreateEmptyCopy builds a document of the requested type, and CopyContent then copies
        /// this quote's content into it.
        /// </summary>
        public virtual SalesOrder CreateSalesOrder(NumberSeries numberSeries)
        {
            var salesOrder = (SalesOrder)CreateEmptyCopy(numberSeries, typeof(SalesOrder));
            CopyContent(salesOrder);
            return salesOrder;
        }

        public virtual Invoice CreateInvoice(NumberSeries numberSeries)
        {
            var invoice = (Invoice)CreateEmptyCopy(numberSeries, typeof(Invoice));
            CopyContent(invoice);
            return invoice;
        }

        public virtual DeliveryNote CreateDeliveryNote(NumberSeries numberSeries)
        {
            var deliveryNote = (DeliveryNote)CreateEmptyCopy(numberSeries, typeof(DeliveryNote));
            CopyContent(deliveryNote);

            // Only with a separate delivery address set does the note use it as Address, keeping
            // the quote's address as BillingAddress.
            if (!ReferenceEquals(Address, DeliveryAddress) && DeliveryAddress != null)
            {
                deliveryNote.BillingAddress = Address;
                deliveryNote.Address = DeliveryAddress;
            }

            return deliveryNote;
        }

        protected override Item CreateItem()
        {
            // Lines added to a quote are QuoteItems.
            return Session.CreateObject<QuoteItem>(this);
        }

        public override DocumentLayout GetDefaultDocumentLayout(Customer customer)
        {
            return this.ResolveQuoteSetting(customer, o => o.Layout);
        }

        public override EmailTemplate GetDefaultEmailTemplate(Customer customer)
        {
            return this.ResolveQuoteSetting(customer, o => o.EmailTemplate);
        }

        protected override void OnPropertyChanged(string name, Culture culture, object value)
        {
            // Cancelled and Draft map to the same document status, while Open, Won and Lost all
            // map to Sent.
            if (name == "QuoteStatus")
            {
                if (QuoteStatus == QuotesStatus.Cancelled)
                {
                    SetStatus(DocumentStatus.Cancelled);
                }

                if (QuoteStatus == QuotesStatus.Draft)
                {
                    SetStatus(DocumentStatus.Draft);
                }

                if (QuoteStatus == QuotesStatus.Lost)
                {
                    SetStatus(DocumentStatus.Sent);
                }

                if (QuoteStatus == QuotesStatus.Open)
                {
                    SetStatus(DocumentStatus.Sent);
                }

                if (QuoteStatus == QuotesStatus.Won)
                {
                    SetStatus(DocumentStatus.Sent);
                }
            }

            base.OnPropertyChanged(name, culture, value);
        }

        /// <summary>
        /// The reverse mapping turns sent into open unless the quote is won or lost; setting the status back triggers the property
        /// handler, which maps open to sent again.
        /// </summary>
        protected override void OnStatusChanged(DocumentStatus newStatus, DocumentStatus oldStatus)
        {
            switch (newStatus)
            {
                case DocumentStatus.Cancelled:
                    QuoteStatus = QuotesStatus.Cancelled;
                    break;

                case DocumentStatus.Draft:
                    QuoteStatus = QuotesStatus.Draft;
                    break;

                case DocumentStatus.Sent:
                    if (QuoteStatus != QuotesStatus.Won && QuoteStatus != QuotesStatus.Lost)
                    {
                        QuoteStatus = QuotesStatus.Open;
                    }
                    break;
                }

            base.OnStatusChanged(newStatus, oldStatus);
        }

        /// <summary>
        /// QuoteStatus is never locked, so it can still change after the base rules lock other
        /// fields.
        /// </summary>
        protected override bool IsFieldLocked(string name)
        {
            return base.IsFieldLocked(name) && name != "QuoteStatus";
        }
    }

    public abstract class QuoteItem : SalesItem
    {
        public abstract bool PossiblyRequired { get; set; }

        /// <summary>
        /// A PossiblyRequired line adds 0 to the total, whatever its quantity and price.
        /// </summary>
        protected override decimal CalculateTotal(VatComponent conversionMode)
        {
            if (PossiblyRequired)
            {
                return 0;
            }

            return base.CalculateTotal(conversionMode);
        }
    }
}
