/*
 * Contract for the view that edits customer default settings. Beside its own controller, it
 * exposes one options controller per sales document kind, plus controllers for price and VAT
 * options.
 */
namespace Alrato.Ff.App.Logic.Customers
{
	using Alrato.Ff.App.Logic.Settings;
	using Alrato.Ff.App.Logic.Statistics;

	public interface ICustomerDefaultsView : IControlView
	{
		CustomerDefaultsController Controller { get; }
		InvoiceOptionsController InvoiceOptions { get; }
		CreditNoteOptionsController CreditNoteOptions { get; }
		QuoteOptionsController QuoteOptions { get; }
		SalesOrderOptionsController SalesOrderOptions { get; }
		DeliveryNoteOptionsController DeliveryNoteOptions { get; }
		SalesDocumentPriceOptionsController DocumentPriceOptions { get; }
		SalesDocumentVatOptionsController DocumentVatOptions { get; }
	}
}
