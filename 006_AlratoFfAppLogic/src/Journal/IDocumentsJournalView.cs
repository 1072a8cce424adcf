/*
 * Controller is declared new, replacing the inherited Controller with the documents journal type.
 */
namespace Alrato.Ff.App.Logic.Journal
{
	public interface IDocumentsJournalView : IJournalView
	{
		new DocumentsJournalController Controller { get; }
	}
}
