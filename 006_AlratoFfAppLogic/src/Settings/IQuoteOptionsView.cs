namespace Alrato.Ff.App.Logic.Settings
{
	/// <summary>
	/// Default options of quotes.
	/// </summary>
	public interface IQuoteOptionsView : IDocumentOptionsBaseView
	{
	}
}
