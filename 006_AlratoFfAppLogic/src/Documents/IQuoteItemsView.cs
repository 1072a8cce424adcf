namespace Alrato.Ff.App.Logic.Documents
{
	/// <summary>
	/// Item grid of a quote.
	/// </summary>
	public interface IQuoteItemsView : ISalesItemsView
	{
	}
}
