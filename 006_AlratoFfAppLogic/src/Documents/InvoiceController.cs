using System;
using Alrato.Ff.App.Api;
using Alrato.Ff.App.Logic.Properties;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Services;

namespace Alrato.Ff.App.Logic.Documents
{
    /// <summary>
    /// Controller for the invoice view.
    /// </summary>
    public class InvoiceController : SalesDocumentController
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InvoiceController"/> class.
        /// </summary>
        /// <param name="view">The invoice view.</param>
        public InvoiceController(IInvoiceView view)
            : base(view)
        {
            // The layout type is set once here, so every invoice opened through this controller
            // uses the invoice print layout.
            view.SetDocumentLayoutType(DocumentLayoutTypes.InvoiceLayouts);
        }

        /// <summary>
        /// Gets the invoice view.
        /// </summary>
        public new IInvoiceView View
        {
            // The cast cannot fail as long as the base view was given through this constructor,
            // which only accepts an IInvoiceView.
            get { return (IInvoiceView) base.View; }
        }

        /// <summary>
        /// Gets the default document when the controller is initialized.
        /// </summary>
        /// <returns>Last selected document if available; otherwise null.</returns>
        protected override Document GetDefaultDocument()
        {
            // Returns null when the stored ID no longer resolves to a Document, so a deleted or
            // foreign object simply gives no default selection.
            return Session[UserSettings.Default.SelectedInvoiceId] as Document;
        }

        /// <summary>
        /// Called when the selected object changes for this view.
        /// </summary>
        protected override void OnSelectedObjectChanged()
        {
            // store selected in settings, so the selection can be restored for the next session
            if (SelectedObject != null)
            {
                // Only a non-null selection is stored, so clearing the selection keeps the last
                // invoice ID for the next session.
                UserSettings.Default.SelectedInvoiceId = SelectedObject.ID;
            }

            // The setting is written before the base handler runs, so it is already current when
            // the base reacts to the change.
            base.OnSelectedObjectChanged();
        }

        /// <summary>
        /// Gets the type of the object. This must be a <see cref="Voucher"/> type.
        /// </summary>
        public override Type ObjectType
        {
            get { return typeof (Invoice); }
        }

        #region INVOICE

        /// <summary>
        /// Reloads the delivery address chooser from the current customer's addresses; with no
        /// invoice or no customer the chooser gets no address list.
        /// </summary>
        private void LoadDeliveryAddress()
        {
            Invoice invoice = (Invoice) SelectedObject;

            Address selectedDeliveryAddress = invoice == null ? null : invoice.DeliveryAddress;

            // UseDeliveryAddress is passed as the callback, so a choice in the view writes
            // straight back to the selected invoice.
            View.DeliveryAddressChooser.Load(
                invoice == null  || invoice.Customer == null? null : invoice.Customer.Addresses,
                selectedDeliveryAddress,
                UseDeliveryAddress);
        }

        private void UseDeliveryAddress(Address address)
        {
            Invoice invoice = (Invoice) SelectedObject;

            if (invoice != null)
            {
                // A snapshot is stored rather than the customer's address itself, so later edits
                // to the customer address do not change this invoice.
                invoice.DeliveryAddress = address.GetSnapshot();
            }
        }

        /// <summary>
        /// Called when an object is loaded into the invoice controller.
        /// </summary>
        /// <param name="obj"></param>
        protected override void OnLoadObject(DataObjects.NET.DataObject obj)
        {
            base.OnLoadObject(obj);

            // Runs after the base load so SelectedObject already refers to the new invoice when
            // the chooser is filled.
            LoadDeliveryAddress();
        }

        /// <summary>
        /// Called when a customer is set (modified) for this document.
        /// </summary>
        /// <param name="customer">The newly set customer.</param>
        protected override void OnCustomerSet(Customer customer)
        {
            base.OnCustomerSet(customer);

            // A new customer brings a different address list, so the chooser has to be reloaded
            // after the base has applied the customer.
            LoadDeliveryAddress();
        }

        #endregion INVOICE

        /// <summary>
        /// Gets the caption used when creating a new document.
        /// </summary>
        public override string NewObjectCaption
        {
            get { return Resources.NewInvoiceText; }
        }

        /// <summary>
        /// Gets the number series type.
        /// </summary>
        public override NumberSeriesType NumberSeriesUsage
        {
            get { return NumberSeriesType.Invoice; }
        }

        /// <summary>
        /// Gets the application context for this controller.
        /// </summary>
        protected override ApplicationContext CurrentApplicationContext
        {
            get { return ApplicationContext.Invoice; }
        }

        #region SELECTIONS BY USER

        /// <summary>
        /// 
        /// Called when a new payment terms are selected for this voucher.
        /// 
        /// </summary>
        /// <param name="paymentTerms">The payment terms selected.</param>
        public void PaymentTermsSelected(PaymentTerms paymentTerms)
        {
            // A null selection from the view is ignored and the current terms are kept; the terms
            // are stored as a snapshot.
            if (paymentTerms != null && SelectedObject != null)
            {
                ((Invoice) SelectedObject).PaymentTerms = paymentTerms.GetSnapshot();
            }
        }

        /// <summary>
        /// Called when a tool click occur in the view.
        /// </summary>
        /// <param name="key">The key of the tool.</param>
        public override void OnToolClick(string key)
        {
            switch (key)
            {
                case "CreateCreditNote":
                {
                    // A null number series means the user cancelled the prompt, and then no credit
                    // note is created.
                    NumberSeries numberSeries = GetNumberSeries(NumberSeriesType.CreditNote, Resources.NewCreditNoteText);
                    if (numberSeries != null)
                    {
                        Invoice currentInvoice = (Invoice) SelectedDocument;
                        ShellController.OpenVoucher(currentInvoice.CreateCreditNote(numberSeries));
                    }
                    break;
                }
                case "CreateDeliveryNote":
                {
                    NumberSeries numberSeries = GetNumberSeries(NumberSeriesType.DeliveryNote, Resources.NewDeliveryNoteText);
                    if (numberSeries != null)
                    {
                        Invoice currentInvoice = (Invoice) SelectedDocument;
                        ShellController.OpenVoucher(currentInvoice.CreateDeliveryNote(numberSeries));
                    }
                    break;
                }
                case "CreateContinuingInvoice":
                {
                    // A continuing invoice needs no number series prompt and is created straight
                    // away.
                    Invoice currentInvoice = (Invoice) SelectedDocument;
                    ShellController.OpenVoucher(currentInvoice.CreateContinuingInvoice());
                    break;
                }
            }

            // The base handler runs for every key, including the ones handled above, so shared
            // tools still work here.
            base.OnToolClick(key);
        }
        #endregion
    }
}
