/*
 * Tells each number series editor in the view what it numbers when the control loads. OnLoad sets
 * the usage of ten editors: customer, invoice, credit note, quote, sales order, delivery note,
 * reminder, payment, correction and cash discount. It does this inside a transactional operation
 * and then continues with the base class's load handling.
 */
namespace Alrato.Ff.App.Logic.Settings
{
    using DataObjects.NET.Remoting.Client.ActionModels;
    using static DataObjects.NET.Session;

    using Alrato.Ff.Core.Entities;
    using Entities=Core.Entities;
    
    /// <summary>
	/// Summary description for NumberSeriesController.
	/// </summary>
	public class NumberSeriesController : ControlControllerBase
	{
		public NumberSeriesController(INumberSeriesView view)
			: base(view)
		{
		}

		public INumberSeriesView View
		{
			get
			{
				return (INumberSeriesView)base.View;
			}
		}

		#region Event handling

		public override void OnLoad(System.EventArgs e)
		{
            // All ten assignments are wrapped in one TransactionalOperation and handed to
            // ExecTransactionally, ahead of the call to base.OnLoad.
            ExecTransactionally(new TransactionalOperation(delegate()
            {
                View.CustomerNumberSeries.NumberSeriesUsage = NumberSeriesType.Customer;

                View.InvoiceNumberSeries.NumberSeriesUsage = NumberSeriesType.Invoice;
                View.CreditNoteNumberSeries.NumberSeriesUsage = NumberSeriesType.CreditNote;
                View.QuoteNumberSeries.NumberSeriesUsage = NumberSeriesType.Quote;
                View.SalesOrderNumberSeries.NumberSeriesUsage = NumberSeriesType.SalesOrder;
                View.DeliveryNoteNumberSeries.NumberSeriesUsage = NumberSeriesType.DeliveryNote;
                View.ReminderNumberSeries.NumberSeriesUsage = NumberSeriesType.Reminder;

                View.PaymentNumberSeries.NumberSeriesUsage = NumberSeriesType.Payment;
                View.CorrectionNumberSeries.NumberSeriesUsage = NumberSeriesType.Correction;

                View.CashDiscountNumberSeries.NumberSeriesUsage = NumberSeriesType.CashDiscount;
            }));
			base.OnLoad(e);

		}
		#endregion
	}
}
