/*
 * Assembles the document options page as a TabControl with one tab per child options view, each
 * docked to fill its page. Tabs appear in the order AddPage is called, and the payment terms page
 * is kept so that ActivatePaymentTerms can select it. The child views are created and placed here
 * only.
 */
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Settings;
using Alrato.Ff.Localization;

namespace Alrato.Ff.App.UI.Settings
{
    /// <summary>
    /// The document options page: a tab for the default options of each document kind, the price
    /// and VAT options, the payment terms and the reminder terms.
    /// </summary>
    public class DocumentOptionsControl : ControlBase, IDocumentOptionsView
    {
        private TabControl tabs;
        private TabPage paymentTermsPage;
        private InvoiceOptionsControl invoiceOptionsControl1;
        private CreditNoteOptionsControl creditNoteOptionsControl1;
        private QuoteOptionsControl quoteOptionsControl1;
        private SalesOrderOptionsControl salesOrderOptionsControl1;
        private DeliveryNoteOptionsControl deliveryNoteOptionsControl1;
        private SalesDocumentPriceOptionsControl salesDocumentPriceOptionsControl1;
        private SalesDocumentVatOptionsControl salesDocumentVatOptionsControl1;
        private PaymentTermsControl paymentTermsControl1;
        private ReminderTermsControl reminderTermsControl1;

        public DocumentOptionsControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new DocumentOptionsController(this);
        }

        public new DocumentOptionsController Controller
        {
            get { return (DocumentOptionsController) base.Controller; }
        }

        #endregion

        public void ActivatePaymentTerms()
        {
            tabs.SelectedTab = paymentTermsPage;
        }

        private TabPage AddPage(string name, string caption, Control view)
        {
            // Name gives the page a fixed key apart from its caption, which may be localized.
            var page = new TabPage(caption) { Name = name };
            view.Dock = DockStyle.Fill;
            page.Controls.Add(view);
            tabs.TabPages.Add(page);
            // The page is returned so that the caller can keep a reference to it, as is done for
            // the payment terms page.
            return page;
        }

        private void InitializeComponent()
        {
            this.tabs = new TabControl();
            this.invoiceOptionsControl1 = new InvoiceOptionsControl();
            this.creditNoteOptionsControl1 = new CreditNoteOptionsControl();
            this.quoteOptionsControl1 = new QuoteOptionsControl();
            this.salesOrderOptionsControl1 = new SalesOrderOptionsControl();
            this.deliveryNoteOptionsControl1 = new DeliveryNoteOptionsControl();
            this.salesDocumentPriceOptionsControl1 = new SalesDocumentPriceOptionsControl();
            this.salesDocumentVatOptionsControl1 = new SalesDocumentVatOptionsControl();
            this.paymentTermsControl1 = new PaymentTermsControl();
            this.reminderTermsControl1 = new ReminderTermsControl();
            this.SuspendLayout();
            this.tabs.Name = "tabs";
            this.tabs.Dock = DockStyle.Fill;
            AddPage("invoice", Strings.Invoice, invoiceOptionsControl1);
            AddPage("creditNote", Strings.CreditNote, creditNoteOptionsControl1);
            AddPage("quote", Strings.Quote, quoteOptionsControl1);
            AddPage("salesOrder", "Sales order", salesOrderOptionsControl1);
            AddPage("deliveryNote", Strings.DeliveryNote, deliveryNoteOptionsControl1);
            AddPage("prices", "Prices", salesDocumentPriceOptionsControl1);
            AddPage("vat", "VAT", salesDocumentVatOptionsControl1);
            this.paymentTermsPage = AddPage("paymentTerms", "Payment terms", paymentTermsControl1);
            AddPage("reminderTerms", "Reminder terms", reminderTermsControl1);
            this.Controls.Add(this.tabs);
            this.Size = new System.Drawing.Size(720, 460);
            this.ResumeLayout(false);
        }
    }
}
