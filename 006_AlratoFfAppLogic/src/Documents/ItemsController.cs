/*
 * Shared logic for document item grids. The grid shows the items of the current document, and a
 * product list beside it adds items, with a quantity adjusted from the keyboard. Static events fed
 * by the data layer's batch change notifications tell every live instance when products or units
 * change. Each instance reloads its lists at once or marks them stale until its view becomes
 * visible again. Toolbar commands act on the selected item, then re-query the grid and reselect
 * the affected item.
 */
using System;
using System.Windows.Forms;
using DataObjects.NET;
using Alrato.Data;
using Alrato.Data.Services;
using Alrato.Ff.App.Api;
using Alrato.Ff.App.Logic.Products;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.Documents
{
    public abstract class ItemsController : ControlControllerBase
    {
        #region Products changed event.

        /// <summary>
        /// Static so one subscription to the data layer serves all instances; each instance adds
        /// and removes its own handler.
        /// </summary>
        private static event EventHandler ProductChanged;
        private static event EventHandler UnitChanged;

        private ItemsDocument currentDocument;
        /// <summary>
        /// Stale-list flags, read and cleared in OnVisibleChanged when the view becomes visible.
        /// </summary>
        private bool productsNeedsReload;
        private bool unitsNeedsReload;
        /// <summary>
        /// Tracked so item toolbars are enabled only while the grid itself has focus.
        /// </summary>
        private bool gridHasFocus;

        static ItemsController()
        {
            // Runs once per type, so the data-layer subscription is never duplicated however many
            // controllers exist.
            EventService.AfterChanges += EventService_OnAfterChanges;
        }

        private static void EventService_OnAfterChanges(BatchEventsArgs e)
        {
            // Both events are checked once before the loop; with no listeners the batch is skipped
            // entirely.
            bool productChanged = ProductChanged != null;
            bool unitChanged = UnitChanged != null;

            if (!productChanged && !unitChanged)
                return;

            // The event fires once per matching change, so a batch with three product changes
            // raises ProductChanged three times.
            foreach (ChangeEventArgs eventNode in e.Events)
            {
                if (productChanged && eventNode.DataObjectType.SourceType == typeof(Product))
                    ProductChanged(null, EventArgs.Empty);

                if (unitChanged && eventNode.DataObjectType.SourceType == typeof(Unit))
                    UnitChanged(null, EventArgs.Empty);
            }
        }

        #endregion

        protected ItemsController(IItemsView view) : base(view)
        {
            // New items default to a quantity of one until the user adjusts it.
            View.AddProductQuantity = 1;

            ProductChanged += OnProductChanged;
            UnitChanged += OnUnitChanged;
            // Unregister events.
            Disposer.Register(() => ProductChanged -= OnProductChanged);
            Disposer.Register(() => UnitChanged -= OnUnitChanged);
        }

        public override void OnLoad(EventArgs e)
        {
            View.ProductList.DoubleClickRow += ProductListOnDoubleClickRow;
            View.ProductList.ProductActivate += ProductListOnProductActivate;
            View.ProductList.KeyPressed += ProductListOnKeyPressed;

            base.OnLoad(e);
        }

        private void ProductListOnKeyPressed(object sender, KeyEventArgs e)
        {
            // The flag combination equals Keys.Up (0x02|0x04|0x20 = 0x26), so Ctrl+Up adds 1.
            // Ctrl+Down (Back|Space = 0x28) subtracts 1, and the Shift variants step by 0.1.
            if (e.KeyData == (Keys.RButton | Keys.MButton | Keys.Space | Keys.Control))
            {
                View.AddProductQuantity++;
            }
            else if (e.KeyData == (Keys.Back | Keys.Space | Keys.Control))
            {
                View.AddProductQuantity--;
            }
            else if (e.KeyData == (Keys.RButton | Keys.MButton | Keys.Space | Keys.Shift | Keys.Control))
            {
                View.AddProductQuantity += 0.1m;
            }
            else if (e.KeyData == (Keys.Back | Keys.Space | Keys.Shift | Keys.Control))
            {
                View.AddProductQuantity -= 0.1m;
            }
        }

        private void ProductListOnProductActivate(object sender, EventArgs args)
        {
            // Adding is allowed only while a product is selected in the list.
            View.AddProductEnabled = View.ProductList.SelectedProduct != null;
        }

        private void ProductListOnDoubleClickRow(object sender, EventArgs args)
        {
            OnAddProduct();
        }

        private void OnUnitChanged(object sender, EventArgs e)
        {
            ReloadIfVisible(LoadUnits, ref unitsNeedsReload);
        }

        private void OnProductChanged(object sender, EventArgs e)
        {
            ReloadIfVisible(LoadProducts, ref productsNeedsReload);
        }

        public new IItemsView View
        {
            get { return (IItemsView) base.View; }
        }

        public ItemsDocument CurrentDocument
        {
            get { return currentDocument; }
        }

        protected override void OnLoadCompanyProfile(CompanyProfile companyProfile)
        {
            base.OnLoadCompanyProfile(companyProfile);

            // Both lists depend on the company profile, so they are refreshed together inside one
            // transaction.
            ExecTransactionally(delegate
                                    {
                                        ReloadIfVisible(LoadProducts, ref productsNeedsReload);
                                        ReloadIfVisible(LoadUnits, ref unitsNeedsReload);
                                    });
        }

        private void LoadProducts()
        {
            View.LoadProducts(
                Context.CompanyProfile.Products.CreateQuery("Select Product Where {Code} <> '' Order By {Code}").Execute()            
                              .CastEnumerable<Product>());
        }

        private void LoadUnits()
        {
            View.LoadUnits(Context.CompanyProfile.Units);
        }

        public override void OnVisibleChanged(EventArgs e)
        {
            if (View.Visible)
            {
                if (productsNeedsReload)
                    LoadProducts();
                if (unitsNeedsReload)
                    LoadUnits();

                // Both flags are cleared even if only one list was reloaded; both are already up
                // to date at this point.
                productsNeedsReload = false;
                unitsNeedsReload = false;
            }

            base.OnVisibleChanged(e);
        }

        public virtual void LoadDocument(ItemsDocument itemsDocument)
        {
            ItemsDocument oldDocument = currentDocument;

            // Lock state is applied before the no-change check, so reloading the same document
            // still refreshes it. A null document shows as locked.
            View.SetLocked(itemsDocument == null || itemsDocument.IsLocked);
                               
            // No action to take if the value is not changed.
            if (oldDocument == itemsDocument)
                return;

            currentDocument = itemsDocument;
            if (currentDocument != null)
            {
                PriceList priceList;
                Alrato.Ff.Core.Entities.VatMode vatMode;
                // The VAT zone comes from the company profile unless the document is a sales
                // document.
                VatZone vatZone = currentDocument.CompanyProfile.SalesDocumentOptions.VatZoneResolved;
                SalesDocument salesDocument = currentDocument as SalesDocument;
                // The price context comes first from the sales document's own settings. Failing
                // that, it comes from the customer's resolved options, and otherwise from the
                // company profile's.
                if (salesDocument != null)
                {
                    priceList = salesDocument.PriceList;
                    vatMode = salesDocument.VatMode;
                    vatZone = salesDocument.VatZone;
                }
                else if (currentDocument.Customer != null)
                {
                    priceList = currentDocument.Customer.SalesDocumentOptions.PriceListResolved;
                    vatMode = currentDocument.Customer.SalesDocumentOptions.VatModeResolved;
                }
                else
                {
                    priceList = currentDocument.CompanyProfile.SalesDocumentOptions.PriceListResolved;
                    vatMode = currentDocument.CompanyProfile.SalesDocumentOptions.VatModeResolved;
                }

                View.ProductList.SetPriceContext(priceList, vatMode, vatZone);
            }

            // Load the new documents items.
            LoadItems();
        }

        /// <summary>
        /// A null document queries ID 0. For document 42 the command reads ... = 42 {0}, with the
        /// doubled braces kept for a later format pass.
        /// </summary>
        private void LoadItems()
        {
            // Load the items for the current document.
            View.SetSelectCommand("Select Item Where {{\"Document\"}} = " +
                                  (currentDocument == null ? 0 : currentDocument.ID) + " {0}");
        }

        public virtual Item AddItem()
        {
            // Returns null when no document is loaded.
            return (CurrentDocument == null) ? null : CurrentDocument.AppendNewItem();
        }

        public void OnToolClick(string key)
        {
            if (key == "AddProducts")
            {
                // "AddProducts" toggles the product panel and needs no selected item; on opening,
                // focus goes to the search box.
                View.ShowAddProductList = !View.ShowAddProductList;
                if (View.ShowAddProductList)
                {
                    View.ProductList.FocusSearch();
                }
            }
            else
            {
                Item item = View.SelectedItem;
                // Every other command works on the selected item and does nothing without one.
                if (item == null)
                    return;

                switch (key)
                {
                    case "ChooseProduct":
                        IProductsView view;
                        IControlFormView window =
                            ShellController.BootStrapper.CreateViewInWindow<IProductsView>(out view);
                        // A double-click in the modal product picker assigns that product to the
                        // item and closes the picker.
                        view.Controller.DoubleClickRow += delegate
                        {
                            item.Product = view.SelectedProduct;
                            window.Close();
                        };

                        window.ShowDialog(View);

                        break;

                    case "InsertAbove":
                        // Replaces item with the newly inserted one, so the selection moves to the
                        // new row.
                        item = item.Document.InsertNewItem(item.Index);
                        break;

                    case "MoveDown":
                        item.MoveDown();
                        break;

                    case "MoveUp":
                        item.MoveUp();
                        break;

                    case "Delete":
                        item.Remove();
                        // Returns early because the removed item can no longer be reselected.
                        return;

                    case "Duplicate":
                        item = item.CopyTo(item.Document);
                        break;

                    case "SaveAsProduct":
                        ShellController.GotoProduct(item.CreateProduct());
                        break;
                }
                // Reached by every other key, including unknown ones: the grid is re-queried and
                // the item, possibly a new one, is reselected.
                LoadItems();
                View.SelectedItem = item;
            }
        }

        public virtual void OnItemSelected()
        {
            UpdateToolbars();
        }

        private void UpdateToolbars()
        {
            View.SetItemToolbarsEnabled(gridHasFocus && View.SelectedItem != null);
        }

        public void OnAddProduct()
        {
            Product product = View.ProductList.SelectedProduct;
            if (product != null)
            {
                Item newItem = AddItem();
                newItem.Product = product;
                // A cleared (null) quantity falls back to 1.
                newItem.Quantity = View.AddProductQuantity ?? 1;
                
                View.SelectedItem = newItem;
            }
        }

        public void OnGridHasFocusChanged(bool hasFocus)
        {
            gridHasFocus = hasFocus;
            UpdateToolbars();
        }
    }
}
