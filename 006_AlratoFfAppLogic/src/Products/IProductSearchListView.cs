/*
 * Product search list contract with a selected product, a query string, search focus and currency
 * formats.
 */
namespace Alrato.Ff.App.Logic.Products
{
	using Alrato.Ff.Core.Entities;

	public interface IProductSearchListView : IControlView
	{
		ProductSearchListController Controller { get; }
		Product SelectedProduct { get; set; }
		void SetQueryString(string query);
		void FocusSearch();
		void SetCurrencyFormat(string formatString, string editMask, string editMaskDetailed);

	}
}
