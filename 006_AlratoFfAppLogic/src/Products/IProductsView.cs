/*
 * Product maintenance view contract covering the selected product, units, VAT groups for a zone,
 * price lists from a company profile, a query string, delete enablement and currency formats.
 */
namespace Alrato.Ff.App.Logic.Products
{
	using System.Collections.Generic;

	using Alrato.Ff.Core.Entities;

	public interface IProductsView : IControlView
	{
		ProductsController Controller { get; }
		Product SelectedProduct { get; set; }
		void LoadUnits(IEnumerable<Unit> units);
		bool DeleteEnabled { get; set; }
		void SelectPriceList(PriceList priceList);
		void LoadPriceLists(CompanyProfile companyProfile);
		void SetQueryString(string query);
		void LoadVatGroups(IEnumerable<VatGroup> vatGroups, VatZone vatZone);
		void SetCurrencyFormat(string formatString, string editMask, string editMaskDetailed);
	}
}
