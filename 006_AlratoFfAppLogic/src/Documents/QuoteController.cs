using System;
using System.Windows.Forms;
using DataObjects.NET;
using Alrato.Ff.App.Api;
using Alrato.Ff.App.Logic.Properties;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.Documents
{
    /// <summary>
    /// Controller for the quote view.
    /// </summary>
    public class QuoteController : SalesDocumentController
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QuoteController"/> class.
        /// </summary>
        /// <param name="view">The quote view.</param>
        public QuoteController(IQuoteView view)
            : base(view)
        {
            // The layout type is set once here, so quotes use the quote print layout.
            view.SetDocumentLayoutType(DocumentLayoutTypes.QuoteLayouts);
        }

        /// <summary>
        /// Gets the type of the object. This must be a <see cref="Document"/> type.
        /// </summary>
        public override Type ObjectType
        {
            get { return typeof (Quote); }
        }

        /// <summary>
        /// Gets the number series type.
        /// </summary>
        public override NumberSeriesType NumberSeriesUsage
        {
            get { return NumberSeriesType.Quote; }
        }

        /// <summary>
        /// Gets the application context for this controller.
        /// </summary>
        protected override Alrato.Ff.App.Api.ApplicationContext CurrentApplicationContext
        {
            get { return Alrato.Ff.App.Api.ApplicationContext.Quote; }
        }

        /// <summary>
        /// Gets the caption used when creating a new document.
        /// </summary>
        public override string NewObjectCaption
        {
            get { return Resources.NewQuoteText; }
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
            // A null selection is ignored; the terms are copied as a snapshot onto the quote.
            if (paymentTerms != null && SelectedObject != null)
            {
                ((Quote)SelectedObject).PaymentTerms = paymentTerms.GetSnapshot();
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
                case "CreateSalesOrder":
                {
                    // ask user for where in the numberseries the sales order should start to use
                    NumberSeries numberSeries = GetNumberSeries(NumberSeriesType.SalesOrder, Resources.NewSalesOrderText);
                    // Null means the user cancelled the prompt, and then no sales order is
                    // created.
                    if (numberSeries != null)
                    {
                        Quote quote = (Quote) SelectedDocument;
                        ShellController.OpenVoucher(quote.CreateSalesOrder(numberSeries));
                    }
                    break;
                }
                case "CreateInvoice":
                {
                    // ask user for where in the numberseries the invoice should start to use
                    NumberSeries numberSeries = GetNumberSeries(NumberSeriesType.Invoice, Resources.NewInvoiceText);
                    if (numberSeries != null)
                    {
                        Quote quote = (Quote) SelectedDocument;
                        ShellController.OpenVoucher(quote.CreateInvoice(numberSeries));
                    }
                    break;
                }
                case "CreateDeliveryNote":
                {
                    // ask user for where in the numberseries the delivery note should start to use
                    NumberSeries numberSeries = GetNumberSeries(NumberSeriesType.DeliveryNote, Resources.NewDeliveryNoteText);
                    if (numberSeries != null)
                    {
                        Quote quote = (Quote) SelectedDocument;
                        ShellController.OpenVoucher(quote.CreateDeliveryNote(numberSeries));
                    }
                    break;
                }
            }

            // The base handler runs for every key, so shared tools keep working after the cases
            // above.
            base.OnToolClick(key);
        }
        #endregion

        /// <summary>
        /// Changes the quote status only after the user confirms. With no quote or an unchanged
        /// status nothing happens, and a refusal or a failed transaction puts the previous status
        /// back.
        /// </summary>
        public void SetQuoteStatus(QuotesStatus status)
        {
            // The status is read before any change, so it can be restored when the user declines
            // or the transaction fails.
            var currentStatus = GetQuoteStatus();
            var quote = (Quote)SelectedDocument;
            Session.TransactionalOperation transactionalOperation = null;

            if (quote != null && status != currentStatus)
            {
                var result = MessageBox.Show((IWin32Window)View, Resources.SetStatusWarningText,
                                         Resources.SetStatusWarningTitle,
                                         MessageBoxButtons.YesNo,
                                         MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                {
                    // The assignment runs inside a transactional operation, so a failure leaves no
                    // half-saved status.
                    transactionalOperation = transactionalOperation ?? new Session.TransactionalOperation(() => quote.QuoteStatus = status);

                    // Returning here on success skips the revert below.
                    if (TryExecTransactionally(transactionalOperation, true))
                        return;
                }
                //if there was no result or there was an error with the transaction, we revert back to the
                //previous status
                quote.QuoteStatus = currentStatus;
            }
        }

        public QuotesStatus GetQuoteStatus()
        {
            var quote = (Quote)SelectedDocument;
            // With no quote selected the enum's default value is returned, which matches a real
            // status value of zero.
            return quote == null ? default(QuotesStatus) : quote.QuoteStatus;
        }
    }
}
