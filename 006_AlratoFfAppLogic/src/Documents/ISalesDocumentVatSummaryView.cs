/*
 * Contract for a view that lists VAT-specified amounts and can be cleared.
 */
namespace Alrato.Ff.App.Logic.Documents
{
	using System.Collections.Generic;
	using Alrato.Ff.Core.Entities;

	public interface ISalesDocumentVatSummaryView : IControlView
	{
		void Show(IList<VatSpecifiedAmount> vatSummaries);
		void Clear();
	}
}
