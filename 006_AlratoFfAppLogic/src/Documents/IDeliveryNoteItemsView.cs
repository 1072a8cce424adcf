namespace Alrato.Ff.App.Logic.Documents
{
	/// <summary>
	/// Item grid of a delivery note (no prices or VAT).
	/// </summary>
	public interface IDeliveryNoteItemsView : IItemsView
	{
	}
}
