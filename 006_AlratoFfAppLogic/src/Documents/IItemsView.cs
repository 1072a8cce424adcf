/*
 * Contract for an item grid. It loads products and units, tracks the selected item, offers an
 * add-product list with a quantity, and can be locked.
 */
namespace Alrato.Ff.App.Logic.Documents
{
	using System.Collections.Generic;

	using Alrato.Ff.App.Logic.Products;
	using Alrato.Ff.Core.Entities;

	public interface IItemsView : IControlView
	{
		void SetSelectCommand(string command);
		void LoadProducts(IEnumerable<Product> products);
		void LoadUnits(IEnumerable<Unit> units);
		Item SelectedItem { get; set; }
		void SetLocked(bool locked);
		decimal? AddProductQuantity { get; set; }
		ProductSearchListController ProductList { get; }
		bool AddProductEnabled { get; set; }
		bool ShowAddProductList { get; set; }
		void SetItemToolbarsEnabled(bool value);
	}
}
