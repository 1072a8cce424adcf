/*
 * Drives a product search list. It builds the query string the view runs, filtered by the current
 * company profile and an optional search text, and reapplies it when the text, price context or
 * company profile changes. Saved Product changes anywhere arrive through one static event shared
 * by all instances; each instance then reloads, or is flagged to reload when next shown. Typing
 * can defer the reload through a one-shot timer whose callback is moved back to the UI thread.
 * Display prices are resolved from the price list, VAT zone and VAT mode set through
 * SetPriceContext.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using Alrato.Data;
using Alrato.Data.Services;
using Alrato.Ff.Core;
using Alrato.Ff.Core.Entities;
using ThreadState=System.Threading.ThreadState;

namespace Alrato.Ff.App.Logic.Products
{
    public class ProductSearchListController : ControlControllerBase
    {
        private string search;
        private Product selectedProduct;
        private bool gridHasFocus;
        private bool needsReload;
        private PriceList currentPriceList;
        private VatMode currentVatMode;
        private VatZone currentVatZone;
        private readonly System.Threading.Timer delayedReloadTimer;

        /// <summary>
        /// Static so that one EventService subscription serves every controller instance; each
        /// instance adds and removes its own handler.
        /// </summary>
        private static event EventHandler ProductChanged;

        /// <summary>
        /// Runs once per application domain, so the EventService subscription is made once and is
        /// not removed here.
        /// </summary>
        static ProductSearchListController()
        {
            EventService.AfterChanges += EventService_OnAfterChanges;
        }

        /// <summary>
        /// Raises ProductChanged once per Product event in the batch, so a batch with three product
        /// changes calls each handler three times; returns early when no controller is listening.
        /// </summary>
        private static void EventService_OnAfterChanges(BatchEventsArgs e)
        {
            if (ProductChanged == null)
                return;
            foreach (Alrato.Data.ChangeEventArgs args in e.Events)
                if (args.DataObjectType.SourceType == typeof(Product))
                    ProductChanged(null,EventArgs.Empty);
        }

        public ProductSearchListController(IProductSearchListView view) : base(view)
        {
            // Created without a due time, so it stays idle until OnSearchChanged arms it.
            delayedReloadTimer = new System.Threading.Timer(DelayedReloadCallback);
            ProductChanged += OnProductChanged;
            // The handler is removed at disposal because the static event would otherwise keep
            // this controller reachable and reloading after its view is gone.
            Disposer.Register(() => ProductChanged -= OnProductChanged);
            Disposer.Register(() => delayedReloadTimer.Dispose());
        }

        private void OnProductChanged(object sender, EventArgs e)
        {
            // Hands the reload to the base helper together with the needsReload flag, which
            // OnVisibleChanged consumes.
            ReloadIfVisible(UpdateQueryString, ref needsReload);
        }

        public override void OnVisibleChanged(EventArgs e)
        {
            if (View.Visible)
            {
                // Performs a reload that was deferred while the view was hidden, then clears the
                // flag so it happens only once.
                if(needsReload)
                    UpdateQueryString();
                needsReload = false;
            }
            base.OnVisibleChanged(e);
        }

        public Product SelectedProduct
        {
            get { return selectedProduct; }
        }

        public bool GridHasFocus
        {
            get { return gridHasFocus; }
        }

        public new IProductSearchListView View
        {
            get { return (IProductSearchListView) base.View; }
        }

        #region ControllerBase Members

        protected override void OnLoadCompanyProfile(CompanyProfile companyProfile)
        {
            base.OnLoadCompanyProfile(companyProfile);
            // Reapplies the query because it embeds the company profile ID.
            UpdateQueryString();
            Currency currency = companyProfile.BaseCurrency;
            View.SetCurrencyFormat(currency.FormatString, currency.EditMask, currency.EditMaskDetailed);
        }

        #endregion

        private void UpdateQueryString()
        {
            View.SetQueryString(GetQueryString());
        }

        private string GetQueryString()
        {
            // Example: profile ID 7 with no search text gives "Select Product Where
            // {CompanyProfile} = 7".
            String queryString = "Select Product Where {CompanyProfile} = " + Context.CompanyProfile.ID;
            // With search text, Description and Code are both matched using the connection's own
            // containing-SQL fragment, joined by "or" inside parentheses.
            if (!String.IsNullOrEmpty(search))
                queryString += " And ({Description} " + DataContext.DataConnection.GetContainingSql(search) + " or {Code} " + DataContext.DataConnection.GetContainingSql(search) + ")";
            return queryString;
        }

        public void OnSearchChanged(string text, bool delayed)
        {
            search = text;
            // Change(500, -1) arms the timer once, 500 ms ahead with no repeat; each further call
            // restarts the wait, so the query updates only after typing pauses for half a second.
            if (delayed)
                delayedReloadTimer.Change(500, -1);
            else
                UpdateQueryString();
        }

        private void DelayedReloadCallback(Object state)
        {
            // The timer fires on a thread-pool thread, so the update is posted to the view's UI
            // thread when needed.
            if (View.InvokeRequired)
                View.BeginInvoke(new ThreadStart(UpdateQueryString));
            else
                UpdateQueryString();
        }

        public void OnDoubleClick()
        {
            DoubleClickRow(this, EventArgs.Empty);
        }

        public void SelectProduct(Product product)
        {
            View.SelectedProduct = product;
        }

        public void OnProductActivate(Product product)
        {
            // Stores the product before raising ProductActivate so listeners can read it from
            // SelectedProduct.
            selectedProduct = product;
            ProductActivate(this, EventArgs.Empty);
        }

        public void OnGridHasFocusChanged(bool hasFocus)
        {
            gridHasFocus = hasFocus;
        }

        public decimal? GetPrice(Product product)
        {
            decimal price;
            bool isNet;
            // Returns null unless a product, price list and VAT zone are present and the price
            // list yields a price; isNet tells whether that price is net.
            if (product != null && currentPriceList != null && currentVatZone != null && currentPriceList.ResolvePrice(product, out price, out isNet))
            {
                VatCode code = currentVatZone.GetCode(product.VatGroup, DateTime.Now, true);
                // Without a VAT code for the product's group at the current time, no conversion is
                // possible and null is returned; otherwise the price is converted to gross in
                // Gross mode and to net in any other mode.
                if (code != null)
                    return Calc.DoVatConversion(price, isNet,currentVatMode == VatMode.Gross ? VatComponent.Gross : VatComponent.Net,code,currentVatMode);
            }
            return null;
        }

        public void FocusSearch()
        {
            View.FocusSearch();
        }

        public void SetPriceContext(PriceList priceList, VatMode vatMode, VatZone vatZone)
        {
            // Stores the context that GetPrice reads, then reapplies the query string to the view.
            currentPriceList = priceList;
            currentVatMode = vatMode;
            currentVatZone = vatZone;
            UpdateQueryString();
        }

        public void IncreaseQuantityByOne(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Events start with an empty delegate so they can be raised without a null check.
        /// </summary>
        public event EventHandler DoubleClickRow = delegate { };
        public event EventHandler ProductActivate = delegate { };
        public event EventHandler<KeyEventArgs> KeyPressed = delegate { };

        public void CtrlPressed(KeyEventArgs e)
        {
            KeyPressed(this, e);
        }
    }
}
