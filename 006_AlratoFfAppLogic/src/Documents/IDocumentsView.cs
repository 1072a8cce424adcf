/*
 * Composite view holding one controller per document kind: credit note, invoice, delivery note,
 * sales order, quote and reminder.
 */
namespace Alrato.Ff.App.Logic.Documents
{
	using Alrato.Ff.Core.Entities;

	public interface IDocumentsView: IControlView, ICompositeView
	{
		CreditNoteController CreditNoteController { get; }
		InvoiceController InvoiceController { get; }
		DeliveryNoteController DeliveryNoteController { get; }
		SalesOrderController SalesOrderController { get; }
		QuoteController QuoteController { get; }
		ReminderController ReminderController { get; }
		/// <summary>
		/// Returns the document controller for the given document.
		/// </summary>
		DocumentController GetController(Document document);
	}
}
