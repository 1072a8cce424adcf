using System;
using System.Threading;
using Alrato.Data.Entities;
using Alrato.Data.Services;
using Alrato.Ff.App.Logic.Exceptions;
using Alrato.Ff.App.Logic.Properties;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Services;

namespace Alrato.Ff.App.Logic.Products
{
    /// <summary>
    /// Controller for the <see cref="IProductsView"/>.
    /// </summary>
    public class ProductsController : ControlControllerBase
    {
        #region EVENTS

        /// <summary>
        /// Static, so one data change event reaches every live ProductsController; each instance
        /// subscribes in its constructor and unsubscribes on dispose.
        /// </summary>
        private static event EventHandler UnitChanged;

        /// <summary>
        /// The empty default handlers let the delegates be invoked without a null check.
        /// </summary>
        private EventHandler productActivateDelegate = (sender, e) => { };
        private EventHandler productDoubleClickDelegate = (sender, e) => { };

        #endregion

        /// <summary>
        /// Initializes static members of the <see cref="ProductsController"/> class.
        /// </summary>
        static ProductsController()
        {
            // Subscribed once per application domain and never removed, so instances only join or
            // leave through UnitChanged.
            EventService.AfterChanges += EventService_OnAfterChanges;
        }

        private static void EventService_OnAfterChanges(Alrato.Data.BatchEventsArgs e)
        {
            // Nothing to do when no products view is alive.
            if (UnitChanged == null)
            {
                return;
            }

            // unit changed
            foreach (Alrato.Data.ChangeEventArgs args in e.Events)
            {
                // UnitChanged is raised once for each matching Unit event, so one batch with
                // several unit changes reloads the units several times.
                if (args.DataObjectType.SourceType == typeof(Unit))
                {
                    UnitChanged(null, EventArgs.Empty);
                }
            }
        }

        private string search;
        private Product selectedProduct;
        private bool unitsNeedsReload;
        private bool gridHasFocus;
        private readonly Timer delayedReloadTimer;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductsController"/> class.
        /// </summary>
        /// <param name="view">The view; must be of the type <see cref="IProductsView"/></param>
        public ProductsController(IProductsView view)
            : base(view)
        {
            // Created without a due time, so it only fires after OnSearchChanged starts it.
            delayedReloadTimer = new System.Threading.Timer(DelayedReloadCallback);
            
            view.DeleteEnabled = false;
            DisposingHelper.DisposeHandler disposeHandler = null;
            UnitChanged += OnUnitChanged;
            // Unsubscribing on dispose is needed because the static event would otherwise keep
            // this controller and its view alive.
            Disposer.Register(disposeHandler = delegate
            {
                UnitChanged -= OnUnitChanged;
                delayedReloadTimer.Dispose();
            });

        }

        /// <summary>
        /// Gets the object <see cref="IProductsView"/> interface for this controller.
        /// </summary>
        public new IProductsView View
        {
            get { return (IProductsView)base.View; }
        }

        /// <summary>
        /// Called when the company profile has been selected. Subcontrollers are registered to be used after this point,
        /// and may load data through this method.
        /// </summary>
        /// <param name="companyProfile"></param>
        protected override void OnLoadCompanyProfile(CompanyProfile companyProfile)
        {
            base.OnLoadCompanyProfile(companyProfile);

            // Every view load below runs in one transaction, so the price lists, VAT groups and
            // currency are read together.
            ExecTransactionally(
                delegate
                {
                    View.LoadPriceLists(companyProfile);
                    View.LoadVatGroups(companyProfile.Country.VatGroups, companyProfile.Country.DefaultVatZone);
                    View.SelectPriceList(companyProfile.SalesDocumentOptions.PriceList);

                    Currency baseCurrency = companyProfile.BaseCurrency;
                    View.SetCurrencyFormat(baseCurrency.FormatString, baseCurrency.EditMask, baseCurrency.EditMaskDetailed);

                    // only reload if this view visible, else mark it for reload when turned to be visible
                    ReloadIfVisible(LoadUnits, ref unitsNeedsReload);
                    UpdateQueryString();
                });
        }

        private void OnUnitChanged(object sender, EventArgs e)
        {
            // unit changed, and if this view is visible, load them - else set flag for re-load when visible
            ReloadIfVisible(LoadUnits, ref unitsNeedsReload);
        }


        #region MISC CALLBACKS
        private void UpdateQueryString()
        {
            View.SetQueryString(GetQueryString());
        }

        private string GetQueryString()
        {
            // Products are always limited to the current company profile, so
            // Context.CompanyProfile must be set before this runs.
            string query =
                "Select Product Where {CompanyProfile} = " + Context.CompanyProfile.ID;

            // append search query, to allow searching in products, by product code or description
            if (!string.IsNullOrEmpty(search))
            {
                // The containing SQL comes from the data connection, so matching follows the
                // database; a match on either description or code qualifies a product.
                query += " And ({Description} " + DataContext.DataConnection.GetContainingSql(search) +
                    " or {Code} " + DataContext.DataConnection.GetContainingSql(search) + ")";
            }

            return query;
        }

        /// <summary>
        /// Called when the price list has been changed at the top of the form. Updates the currently selected object,
        /// if any.
        /// </summary>
        /// <param name="priceList"></param>
        public void OnPriceListChanged(PriceList priceList)
        {
        }

        /// <summary>
        /// Creates a new product.
        /// </summary>
        /// <returns></returns>
        public Product CreateProduct()
        {
            if (Context.CompanyProfile != null)
            {
                // Returns null when no company profile is loaded.
                return Create.Product(Context.CompanyProfile);
            }
            return null;
        }

        /// <summary>
        /// Called when the search has been changed and a new query should be generated.
        /// </summary>
        /// <param name="text">The text search for.</param>
        /// <param name="delayed">Specify <c>true</c> to delay the change by 500ms, else immediately</param>
        public void OnSearchChanged(string text, bool delayed)
        {
            search = text;
            if (delayed)
            {
                // Each call restarts the 500 ms countdown, so fast typing runs only one query
                // after typing pauses.
                delayedReloadTimer.Change(500, Timeout.Infinite);
            }
            else
            {
                UpdateQueryString();
            }
        }

        /// <summary>
        /// Runs on a thread pool thread, so the query update is marshalled to the UI thread before
        /// the view is touched.
        /// </summary>
        private void DelayedReloadCallback(object state)
        {
            if (View.InvokeRequired)
            {
                View.BeginInvoke((ThreadStart)UpdateQueryString);
            }
            else
                UpdateQueryString();
        }

        #endregion

        #region EVENTS

        /// <summary>
        /// Occurs when double click on a product occur.
        /// </summary>
        public event EventHandler DoubleClickRow
        {
            add { productDoubleClickDelegate += value; }
            remove { productDoubleClickDelegate -= value; }
        }

        /// <summary>
        /// Called when a double click have been performed in the view.
        /// </summary>
        public void OnDoubleClick()
        {
            productDoubleClickDelegate(this, EventArgs.Empty);
        }

        /// <summary>
        /// Occurs when activate on a product occur.
        /// </summary>
        public event EventHandler ProductActivate
        {
            add { productActivateDelegate += value; }
            remove { productActivateDelegate -= value; }
        }

        /// <summary>
        /// Selects a product.
        /// </summary>
        /// <param name="product">The product.</param>
        public void SelectProduct(Product product)
        {
            View.SelectedProduct = product;
        }
        #endregion

        /// <summary>
        /// Called when a tool is clicked in the view.
        /// </summary>
        /// <param name="key">The key.</param>
        public void OnToolClick(string key)
        {
            switch (key)
            {
                case "Delete":
                    // Does nothing when no product is selected.
                    if (selectedProduct != null)
                    {
                        if (ObjectController.ConfirmRemoveObject(selectedProduct, View))
                        {
                            // The product is removed only after the user confirms; clearing the
                            // selection afterwards turns Delete off again.
                            selectedProduct.Remove();
                            selectedProduct = null;
                            UpdateToolbars();
                        }
                    }
                    break;
                case "ExportToExcel":
                    ExportToExcel();
                    break;
            }
        }

        public void OnProductActivate(Product product)
        {
            selectedProduct = product;
            UpdateToolbars();
            productActivateDelegate(this, EventArgs.Empty);
        }

        private void UpdateToolbars()
        {
            // Delete is enabled only when a product is selected and the grid has focus.
            View.DeleteEnabled = selectedProduct != null && gridHasFocus;
        }

        /// <summary>
        /// Called when the focus has change on the grid, which is left for the view to decide.
        /// </summary>
        /// <param name="hasFocus">Set to <c>true</c> if the grid got focus; otherwise <c>false</c>
        /// </param>
        public void OnGridHasFocusChanged(bool hasFocus)
        {
            gridHasFocus = hasFocus;
            UpdateToolbars();
        }

        private void LoadUnits()
        {
            View.LoadUnits(Context.CompanyProfile.Units);
        }

        /// <summary>
        /// Executes the actions need doing, when the view becomes visible.
        /// </summary>
        /// <param name="e">The arguments send by the view.</param>
        public override void OnVisibleChanged(EventArgs e)
        {
            if (View.Visible)
            {
                // Units are reloaded here only if a change arrived while the view was hidden.
                if (unitsNeedsReload)
                {
                    LoadUnits();
                }
                unitsNeedsReload = false;
            }

            base.OnVisibleChanged(e);
        }

        public void ExportToExcel()
        {
            // Row 0 holds the merged price list names and row 1 the column headers; product rows
            // start at row 2.
            ExportToExcel(sheet =>
                   {
                       DataObjectCollection<PriceList> priceLists = Context.CompanyProfile.PriceLists;
                       var row = 0;
                       var cell = 0;

                       // Widths are in Excel units of 1/256 of a character width, so 2560 is about
                       // 10 characters.
                       sheet.Columns[0].Width = 3328;
                       sheet.Columns[1].Width = 2560;
                       sheet.Columns[2].Width = 10240;
                       sheet.Columns[3].Width = 3328;
                       sheet.Columns[4].Width = 3840;
                       sheet.Columns[5].Width = 3840;

                       // The pre-increment moves to row 1 and leaves row 0 for the price list
                       // headers.
                       sheet.Rows[++row].Cells[cell++].Value = Resources.ExportProductsCode;
                       sheet.Rows[row].Cells[cell++].Value = Resources.ExportProductsUnit;
                       sheet.Rows[row].Cells[cell++].Value = Resources.ExportProductsDescription;
                       sheet.Rows[row].Cells[cell++].Value = Resources.ExportProductsVatGroup;
                       sheet.Rows[row].Cells[cell++].Value = Resources.ExportProductsUnitCost;
                       sheet.Rows[row].Cells[cell++].Value = Resources.ExportProductsUnitCostGross;

                       foreach (PriceList priceList in priceLists)
                       {
                           // Each price list takes two columns, price and gross flag, under one
                           // merged header; for example, with 2 lists the headers span columns 6–7
                           // and 8–9.
                           Infragistics.Excel.WorksheetMergedCellsRegion pricelistHeader =
                               sheet.MergedCellsRegions.Add(0, cell, 0, cell + 1);
                           pricelistHeader.Value = priceList.Name;

                           //Align the price list header
                           pricelistHeader.CellFormat.Alignment = Infragistics.Excel.HorizontalCellAlignment.Left;

                           sheet.Columns[cell].Width = 5120;
                           sheet.Columns[cell + 1].Width = 5120;
                           
                           sheet.Rows[row].Cells[cell++].Value = Resources.ExportProductsUnitPrice;
                           sheet.Rows[row].Cells[cell++].Value = Resources.ExportProductsUnitPriceGross;
                       }

                       //Format header rows bold
                       sheet.Rows[0].CellFormat.Font.Bold = Infragistics.Excel.ExcelDefaultableBoolean.True;
                       sheet.Rows[1].CellFormat.Font.Bold = Infragistics.Excel.ExcelDefaultableBoolean.True;

                       // The export uses the same query as the grid, so the current search filter
                       // also applies to the file.
                       foreach (Product product in Session.CreateQuery(GetQueryString()).Execute(DataObjects.NET.QueryOptions.EvaluateAll))
                       {
                           row++;
                           cell = 0;

                           sheet.Rows[row].Cells[cell++].Value = product.Code;
                           sheet.Rows[row].Cells[cell++].Value = product.UnitCode;
                           sheet.Rows[row].Cells[cell++].Value = product.Description;
                           sheet.Rows[row].Cells[cell++].Value = product.VatGroup == null ? null : product.VatGroup.Name;

                           sheet.Rows[row].Cells[cell].CellFormat.FormatString = Properties.Resources.ExcelCurrencyFormat;
                           sheet.Rows[row].Cells[cell++].Value = product.UnitCost;
                           sheet.Rows[row].Cells[cell++].Value = product.UnitCostIsGross
                                                                     ? Properties.Resources.ExportExcelYes
                                                                     : Properties.Resources.ExportExcelNo;

                           foreach (PriceList priceList in priceLists)
                           {
                               decimal price;
                               bool gross;
                               // When no price is found for a product both cells stay empty, so
                               // the columns stay lined up.
                               bool found = priceList.ResolvePrice(product, out price, out gross);

                               sheet.Rows[row].Cells[cell].CellFormat.FormatString = Properties.Resources.ExcelCurrencyFormat;
                               sheet.Rows[row].Cells[cell++].Value = found ? price : (object)null;
                               sheet.Rows[row].Cells[cell++].Value = found ? (gross
                                                                                  ? Properties.Resources.ExportExcelYes
                                                                                  : Properties.Resources.ExportExcelNo) : null;
                           }
                       }
                   });
        }
    }
}
