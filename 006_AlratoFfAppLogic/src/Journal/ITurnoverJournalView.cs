/*
 * Documents journal view whose Controller is redeclared with the turnover journal type.
 */
namespace Alrato.Ff.App.Logic.Journal
{
	public interface ITurnoverJournalView : IDocumentsJournalView
	{
		new TurnoverJournalController Controller { get; }
	}
}
