namespace Alrato.Ff.App.Logic.Documents
{
	/// <summary>
	/// Item grid of an invoice.
	/// </summary>
	public interface IInvoiceItemsView : ISalesItemsView
	{
	}
}
