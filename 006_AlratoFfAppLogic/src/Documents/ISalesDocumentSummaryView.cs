/*
 * Contract for a document totals view with three show methods: the net one takes net, VAT and
 * gross totals, the gross one has no net total, and the no-VAT one has no VAT figure.
 */
namespace Alrato.Ff.App.Logic.Documents
{

	public interface ISalesDocumentSummaryView : IControlView
	{
		void ShowNet(decimal netTotalBeforeDiscount, decimal discount, decimal netTotal, decimal vatTotal, decimal grossTotal);
		void ShowGross(decimal grossTotalBeforeDiscount, decimal discount, decimal grossTotal, decimal vatTotal);
		void ShowNoVat(decimal totalBeforeDiscount, decimal discount, decimal total);
		void SetLocked(bool locked);
		void SetCurrencyFormat(string formatString, string editMask);
	}
}
