namespace Alrato.Ff.App.Logic.Settings
{
	/// <summary>
	/// Default options of delivery notes.
	/// </summary>
	public interface IDeliveryNoteOptionsView : IDocumentOptionsBaseView
	{
	}
}
