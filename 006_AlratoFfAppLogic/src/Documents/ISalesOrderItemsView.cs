namespace Alrato.Ff.App.Logic.Documents
{
	/// <summary>
	/// Item grid of a sales order.
	/// </summary>
	public interface ISalesOrderItemsView : ISalesItemsView
	{
	}
}
