/*
 * Delivery note view contract built on the items document view, adding its items, controller and
 * billing address chooser.
 */
namespace Alrato.Ff.App.Logic.Documents
{
	using Alrato.Ff.App.Logic.Shared;

	public interface IDeliveryNoteView : IItemsDocumentView
	{
		DeliveryNoteItemsController Items { get; }
		DeliveryNoteController Controller { get; }
		AddressChooserController BillingAddressChooser { get; }
	}
}
