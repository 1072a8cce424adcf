/*
 * Gathers the option views of Settings into tabs for one customer. There is a page each for
 * invoices, credit notes, quotes, sales orders and delivery notes, plus prices and VAT. The view
 * builds every option control once in InitializeComponent and exposes each one's controller
 * through ICustomerDefaultsView. CustomerDefaultsController therefore works with those controllers
 * rather than with the controls, and the view holds no customer data of its own.
 */
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Customers;
using Alrato.Ff.App.Logic.Settings;
using Alrato.Ff.App.UI.Settings;
using Alrato.Ff.Localization;

namespace Alrato.Ff.App.UI.Customers
{
    /// <summary>
    /// The customer's own document defaults: the option pages of Settings (one per document type,
    /// prices and VAT), bound to the customer's options once the controller is given the customer.
    /// </summary>
    public class CustomerDefaultsControl : ControlBase, ICustomerDefaultsView
    {
        private TabControl tabs;
        private InvoiceOptionsControl invoiceOptions;
        private CreditNoteOptionsControl creditNoteOptions;
        private QuoteOptionsControl quoteOptions;
        private SalesOrderOptionsControl salesOrderOptions;
        private DeliveryNoteOptionsControl deliveryNoteOptions;
        private SalesDocumentPriceOptionsControl documentPriceOptions;
        private SalesDocumentVatOptionsControl documentVatOptions;

        public CustomerDefaultsControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new CustomerDefaultsController(this);
        }

        /// <summary>
        /// The cast holds because CreateController here makes only a CustomerDefaultsController.
        /// </summary>
        public new CustomerDefaultsController Controller
        {
            get { return (CustomerDefaultsController) base.Controller; }
        }

        #endregion

        #region ICustomerDefaultsView

        /// <summary>
        /// These properties read fields set in InitializeComponent, so they are usable from the end
        /// of the constructor on.
        /// </summary>
        public InvoiceOptionsController InvoiceOptions
        {
            get { return invoiceOptions.Controller; }
        }

        public CreditNoteOptionsController CreditNoteOptions
        {
            get { return creditNoteOptions.Controller; }
        }

        public QuoteOptionsController QuoteOptions
        {
            get { return quoteOptions.Controller; }
        }

        public SalesOrderOptionsController SalesOrderOptions
        {
            get { return salesOrderOptions.Controller; }
        }

        public DeliveryNoteOptionsController DeliveryNoteOptions
        {
            get { return deliveryNoteOptions.Controller; }
        }

        public SalesDocumentPriceOptionsController DocumentPriceOptions
        {
            get { return documentPriceOptions.Controller; }
        }

        public SalesDocumentVatOptionsController DocumentVatOptions
        {
            get { return documentVatOptions.Controller; }
        }

        #endregion

        /// <summary>
        /// Wraps one option view in a new tab page with the given name, fills the page with it and
        /// appends the page, so the tab order follows the order of the calls.
        /// </summary>
        private void AddPage(string name, string caption, Control view)
        {
            var page = new TabPage(caption) { Name = name };
            view.Dock = DockStyle.Fill;
            page.Controls.Add(view);
            tabs.TabPages.Add(page);
        }

        /// <summary>
        /// Pages are added in the order invoice, credit note, quote, sales order, delivery note,
        /// prices, VAT. Some captions come from Strings and others are fixed English text.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabs = new TabControl();
            this.invoiceOptions = new InvoiceOptionsControl();
            this.creditNoteOptions = new CreditNoteOptionsControl();
            this.quoteOptions = new QuoteOptionsControl();
            this.salesOrderOptions = new SalesOrderOptionsControl();
            this.deliveryNoteOptions = new DeliveryNoteOptionsControl();
            this.documentPriceOptions = new SalesDocumentPriceOptionsControl();
            this.documentVatOptions = new SalesDocumentVatOptionsControl();
            this.SuspendLayout();
            this.tabs.Name = "tabs";
            this.tabs.Dock = DockStyle.Fill;
            AddPage("invoice", Strings.Invoice, invoiceOptions);
            AddPage("creditNote", Strings.CreditNote, creditNoteOptions);
            AddPage("quote", Strings.Quote, quoteOptions);
            AddPage("salesOrder", "Sales order", salesOrderOptions);
            AddPage("deliveryNote", Strings.DeliveryNote, deliveryNoteOptions);
            AddPage("prices", "Prices", documentPriceOptions);
            AddPage("vat", "VAT", documentVatOptions);
            this.Controls.Add(this.tabs);
            this.Name = "CustomerDefaultsControl";
            this.Size = new System.Drawing.Size(640, 460);
            this.ResumeLayout(false);
        }
    }
}
