/*
 * Sales document view contract, adding controllers for the totals summary, per-item calculation
 * and document cost summary to the items document view.
 */
namespace Alrato.Ff.App.Logic.Documents
{
	using Alrato.Ff.App.Api;


	public interface ISalesDocumentView : IItemsDocumentView
	{
		SalesDocumentController Controller { get; }
		SalesDocumentSummaryController Summary { get; }
		SalesItemCalculationController SalesItemsCalculation { get; }
		DocumentCostSummaryController DocumentCostSummaryController { get; }
	}
}
