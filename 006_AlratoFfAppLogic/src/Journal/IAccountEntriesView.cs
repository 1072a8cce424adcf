/*
 * Journal view for account entries, exposing its own controller.
 */
namespace Alrato.Ff.App.Logic.Journal
{
	public interface IAccountEntriesView : IJournalView
	{
		AccountEntriesController Controller { get; }
	}
}
