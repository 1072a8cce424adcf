namespace Alrato.Ff.App.Logic.Documents
{
	/// <summary>
	/// Item grid of a credit note.
	/// </summary>
	public interface ICreditNoteItemsView : ISalesItemsView
	{
	}
}
