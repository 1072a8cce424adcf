using System;
using Alrato.Ff.App.Api;
using Alrato.Ff.App.Logic.Properties;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.Documents
{
    /// <summary>
    /// Controller for the sales order view.
    /// </summary>
    public class SalesOrderController : SalesDocumentController
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SalesOrderController"/> class.
        /// </summary>
        /// <param name="view">The sales order view.</param>
        public SalesOrderController(ISalesOrderView view)
            : base(view)
        {
            // The layout type is set once here, so sales orders use the sales order print layout.
            view.SetDocumentLayoutType(DocumentLayoutTypes.SalesOrderLayouts);
        }

        /// <summary>
        /// Gets the type of the object. This must be a <see cref="Document"/> type.
        /// </summary>
        public override Type ObjectType
        {
            get { return typeof (SalesOrder); }
        }

        /// <summary>
        /// Gets the number series type.
        /// </summary>
        public override NumberSeriesType NumberSeriesUsage
        {
            get { return NumberSeriesType.SalesOrder; }
        }

        /// <summary>
        /// Gets the application context for this controller.
        /// </summary>
        protected override ApplicationContext CurrentApplicationContext
        {
            get { return ApplicationContext.SalesOrder; }
        }

        /// <summary>
        /// Gets the caption used when creating a new document.
        /// </summary>
        public override string NewObjectCaption
        {
            get { return Resources.NewSalesOrderText; }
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
            // A null selection is ignored; the terms are copied as a snapshot so later edits to
            // the terms do not change the order.
            if (paymentTerms != null && SelectedObject != null)
            {
                ((SalesOrder)SelectedObject).PaymentTerms = paymentTerms.GetSnapshot();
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
                case "CreateInvoice":
                {
                    // ask user for where in the numberseries the invoice should start to use
                    NumberSeries numberSeries = GetNumberSeries(NumberSeriesType.Invoice, Resources.NewInvoiceText);
                    // Null means the user cancelled the number series prompt, and then nothing is
                    // created.
                    if (numberSeries != null)
                    {
                        SalesOrder order = (SalesOrder) SelectedDocument;
                        ShellController.OpenVoucher(order.CreateInvoice(numberSeries));
                    }
                    break;
                }
                case "CreateDeliveryNote":
                {
                    // ask user for where in the numberseries the delivery note should start to use
                    NumberSeries numberSeries = GetNumberSeries(NumberSeriesType.DeliveryNote, Resources.NewDeliveryNoteText);
                    if (numberSeries != null)
                    {
                        SalesOrder order = (SalesOrder)SelectedDocument;
                        ShellController.OpenVoucher(order.CreateDeliveryNote(numberSeries));
                    }
                    break;
                }
            }

            // The base handler runs for every key, so shared tools keep working after the cases
            // above.
            base.OnToolClick(key);
        }
        #endregion
    }
}
