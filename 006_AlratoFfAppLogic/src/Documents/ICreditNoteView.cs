/*
 * Credit note view contract, adding its own controller and an items controller.
 */
namespace Alrato.Ff.App.Logic.Documents
{
	using Alrato.Ff.App.Logic.Shared;

	public interface ICreditNoteView : ISalesDocumentView
	{
		CreditNoteController Controller { get; }
		CreditNoteItemsController Items { get; }
	}
}
