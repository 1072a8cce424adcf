/*
 * Quote view contract, adding its controller and an items controller.
 */
namespace Alrato.Ff.App.Logic.Documents
{
	using Alrato.Ff.App.Logic.Shared;

	public interface IQuoteView : ISalesDocumentView
	{
		QuoteController Controller { get; }
		QuoteItemsController Items { get; }
	}
}
