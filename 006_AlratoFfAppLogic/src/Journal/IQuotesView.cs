/*
 * Journal view for quotes, exposing its own controller.
 */
namespace Alrato.Ff.App.Logic.Journal
{
	public interface IQuotesView : IJournalView
	{
		QuotesController Controller { get; }
	}
}
