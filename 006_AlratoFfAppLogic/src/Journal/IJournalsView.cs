/*
 * Composite view holding the account entries, turnover and documents journal controllers.
 */
namespace Alrato.Ff.App.Logic.Journal
{
	public interface IJournalsView : IControlView, ICompositeView
	{
		JournalsController Controller { get; }
		AccountEntriesController AccountEntriesController { get; }
		TurnoverJournalController TurnoverController { get; }
		DocumentsJournalController DocumentsController { get; }
	}
}
