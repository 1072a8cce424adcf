/*
 * Document view that also exposes an items controller.
 */
namespace Alrato.Ff.App.Logic.Documents
{
	using Alrato.Ff.App.Logic.Products;

	public interface IItemsDocumentView : IDocumentView
	{
		ItemsController Items { get; }
	}
}
