/*
 * Invoice view contract, adding its controller and a delivery address chooser to the sales
 * document view.
 */
namespace Alrato.Ff.App.Logic.Documents
{
	using Alrato.Ff.App.Logic.Shared;

	public interface IInvoiceView : ISalesDocumentView
	{
		InvoiceController Controller { get; }
		AddressChooserController DeliveryAddressChooser { get; }
	}
}
