/*
 * Drives the delivery note screen. It sets the delivery-note layouts, supplies the type, caption,
 * number series and application context the shared document base needs, and adds a "CreateInvoice"
 * tool that turns the selected note into an invoice. Whenever a note is loaded or its customer
 * changes, the billing address chooser is refilled from the customer's addresses. A pick in the
 * chooser is written back to the note as an address snapshot.
 */
using System;
using DataObjects.NET;
using Alrato.Ff.App.Api;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.App.Logic.Properties;
using Alrato.Ff.Reports;

namespace Alrato.Ff.App.Logic.Documents
{
    public class DeliveryNoteController : ItemsDocumentController
    {
        public DeliveryNoteController(IDeliveryNoteView view) : base(view)
        {
            view.SetDocumentLayoutType(DocumentLayoutTypes.DeliveryNoteLayouts);
        }

        public new IDeliveryNoteView View
        {
            get { return (IDeliveryNoteView) base.View; }
        }

        public override Type ObjectType
        {
            get { return typeof (DeliveryNote); }
        }
        public override string NewObjectCaption
        {
            get
            {
                return Resources.NewDeliveryNoteText;
            }
        }

        public override NumberSeriesType NumberSeriesUsage
        {
            get { return NumberSeriesType.DeliveryNote; }
        }

        protected override ApplicationContext CurrentApplicationContext
        {
            get { return ApplicationContext.DeliveryNote; }
        }

        /// <summary>
        /// Handles "CreateInvoice" here, then always passes the key on to the base handler,
        /// including for "CreateInvoice" itself.
        /// </summary>
        public override void OnToolClick(string key)
        {
            switch (key)
            {
                case "CreateInvoice":
                    // Asks for an invoice number series. A null result skips invoice creation, so
                    // no invoice is opened.
                    NumberSeries series = GetNumberSeries(NumberSeriesType.Invoice,
                                                          Resources.NewInvoiceText);
                    if (series != null)
                    {
                        // The invoice is built from the selected note and opened as a new voucher
                        // in the shell.
                        DeliveryNote deliveryNote = (DeliveryNote) SelectedDocument;
                        ShellController.OpenVoucher(deliveryNote.CreateInvoice(series));
                    }

                    break;
            }

            base.OnToolClick(key);
        }

        /// <summary>
        /// Refills the billing address chooser. With no note, or a note without a customer, the
        /// list is null, and the current billing address is preselected when there is one.
        /// </summary>
        private void LoadBillingAddress()
        {
            DeliveryNote salesOrder = (DeliveryNote) SelectedObject;
            Address deliveryAddress = salesOrder == null ? null : salesOrder.BillingAddress;

            View.BillingAddressChooser.Load(
                salesOrder == null || salesOrder.Customer == null
                    ? null
                    : salesOrder.Customer.Addresses,
                deliveryAddress,
                delegate(Address address)
                {
                    // The chooser calls this back when the user picks an address, which writes it
                    // to the note.
                    UseBillingAddress(address);
                });
        }

        /// <summary>
        /// Stores the address's snapshot rather than the address itself. The call is ignored when
        /// no note is selected.
        /// </summary>
        private void UseBillingAddress(Address address)
        {
            DeliveryNote deliveryNote = (DeliveryNote)SelectedObject;
            if (deliveryNote != null)
                deliveryNote.BillingAddress = address.GetSnapshot();
        }

        protected override void OnLoadObject(DataObject obj)
        {
            base.OnLoadObject(obj);
            // Runs after the base load so the chooser reflects the note the base has just made
            // current.
            LoadBillingAddress();
        }

        protected override void OnCustomerSet(Customer customer)
        {
            base.OnCustomerSet(customer);
            // The customer's address list changes with the customer, so the chooser is reloaded.
            LoadBillingAddress();
        }


        
    }
}
