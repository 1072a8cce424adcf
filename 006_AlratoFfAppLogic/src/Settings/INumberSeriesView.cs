/*
 * Number series settings view contract that exposes ten get-only EntityNumberSeriesController
 * properties, one for each kind: customers, invoices, credit notes, quotes, sales orders, delivery
 * notes, reminders, payments, corrections and cash discounts. All of them share the same
 * controller type.
 */
namespace Alrato.Ff.App.Logic.Settings
{
	public interface INumberSeriesView : IControlView
	{
		EntityNumberSeriesController CustomerNumberSeries { get; }
		EntityNumberSeriesController InvoiceNumberSeries { get; }
		EntityNumberSeriesController CreditNoteNumberSeries { get; }
		EntityNumberSeriesController QuoteNumberSeries { get; }
		EntityNumberSeriesController SalesOrderNumberSeries { get; }
		EntityNumberSeriesController DeliveryNoteNumberSeries { get; }
		EntityNumberSeriesController ReminderNumberSeries { get; }
		EntityNumberSeriesController PaymentNumberSeries { get; }
		EntityNumberSeriesController CorrectionNumberSeries { get; }
		EntityNumberSeriesController CashDiscountNumberSeries { get; }
	}
}
