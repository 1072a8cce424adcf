namespace Alrato.Ff.App.Logic.Settings
{
	/// <summary>
	/// Default options of credit notes.
	/// </summary>
	public interface ICreditNoteOptionsView : IDocumentOptionsBaseView
	{
	}
}
