/*
 * The search list sits in the left panel of a split container. The right panel holds the tabbed
 * pages of the chosen customer and the new-customer form, both docked to fill, with only one of
 * them shown at a time. New is handled entirely in this view by swapping in that form. Every other
 * tool first saves the details view's pending edits and then goes to
 * CustomersController.OnToolClick by item name. IsEditable turns the Delete button and the content
 * of every page on or off together.
 */
using System.Drawing;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Customers;
using Alrato.Ff.App.Logic.Journal;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.App.UI.Shared;
using Alrato.Ff.Localization;

namespace Alrato.Ff.App.UI.Customers
{
    /// <summary>
    /// The Customers area: the search list of the company's customers beside the pages of the one
    /// chosen (details, defaults, and its turnover, account and journal), the form for a new
    /// customer in their place after New, and the tools New, Delete and Export to Excel.
    /// </summary>
    public class CustomersControl : ControlBase, ICustomersView
    {
        private ToolStrip toolStrip;
        private ToolStripButton deleteButton;
        private SplitContainer split;
        private CustomerSearchListControl searchList;
        private CreateCustomerControl createCustomer;
        private TabControl tabs;
        private CustomerDetailsControl customerDetails;
        private CustomerDefaultsControl customerDefaults;
        private TabPage turnoverPage;
        private TabPage accountPage;
        private TabPage journalPage;
        private Alrato.Ff.App.UI.Journal.TurnoverJournalControl turnoverJournal;
        private Alrato.Ff.App.UI.Journal.AccountEntriesControl accountEntries;
        private Alrato.Ff.App.UI.Journal.DocumentsJournalControl documentsJournal;
        private bool isEditable;

        public CustomersControl()
        {
            InitializeComponent();
            // Starts not editable: Delete and the content of all pages stay disabled until
            // IsEditable is set to true.
            IsEditable = false;
            // made now, so that it hears the search list's first choice (the list loads before this control)
            CustomersController controller = Controller;
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new CustomersController(this);
        }

        public new CustomersController Controller
        {
            get { return (CustomersController) base.Controller; }
        }

        #endregion

        #region ICustomersView

        // The pages of the customer's turnover, account and journal hold the journal views.
        public TurnoverJournalController Turnover
        {
            get { return turnoverJournal.Controller; }
        }

        public AccountEntriesController Account
        {
            get { return accountEntries.Controller; }
        }

        public DocumentsJournalController Journal
        {
            get { return documentsJournal.Controller; }
        }

        public CustomerSearchListController SearchList
        {
            get { return searchList.Controller; }
        }

        public CustomerDetailsController CustomerDetails
        {
            get { return customerDetails.Controller; }
        }

        public CustomerDefaultsController CustomerDefaults
        {
            get { return customerDefaults.Controller; }
        }

        public CreateCustomerController CreateCustomer
        {
            get { return createCustomer.Controller; }
        }

        /// <summary>
        /// Disables the direct children of each page (the nested views) rather than the pages or
        /// the tool strip, so New and Export to Excel stay usable either way.
        /// </summary>
        public bool IsEditable
        {
            get { return isEditable; }
            set
            {
                isEditable = value;
                deleteButton.Enabled = value;
                foreach (TabPage page in tabs.TabPages)
                    foreach (Control control in page.Controls)
                        control.Enabled = value;
            }
        }

        /// <summary>
        /// Reverses ShowCreateCustomer, bringing the customer's pages back in place of the
        /// new-customer form.
        /// </summary>
        public void HideCreateCustomer()
        {
            createCustomer.Visible = false;
            tabs.Visible = true;
        }

        #endregion

        /// <summary>
        /// The pages and the form share the right panel, so one is hidden before the other is
        /// shown; FocusName is then called on the form.
        /// </summary>
        private void ShowCreateCustomer()
        {
            tabs.Visible = false;
            createCustomer.Visible = true;
            createCustomer.FocusName();
        }

        /// <summary>
        /// Tools are told apart by item Name: New, Delete or ExportToExcel. New never reaches the
        /// controller, and the other two do.
        /// </summary>
        private void toolStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem.Name == "New")
                ShowCreateCustomer();
            else
            {
                // edits not yet saved (a field still being typed in) are kept before the tool runs
                customerDetails.Save();
                // The controller gets the item name, such as Delete or ExportToExcel, and decides
                // what the tool does.
                Controller.OnToolClick(e.ClickedItem.Name);
            }
        }

        /// <summary>
        /// Unlike the AddPage of CustomerDefaultsControl, view may be null, which leaves the page
        /// empty, and the page is returned so the caller can keep it in a field.
        /// </summary>
        private TabPage AddPage(string name, string caption, Control view)
        {
            var page = new TabPage(caption) { Name = name };
            if (view != null)
            {
                view.Dock = DockStyle.Fill;
                page.Controls.Add(view);
            }
            tabs.TabPages.Add(page);
            return page;
        }

        /// <summary>
        /// The journal views are made here with ShowCustomerFilter off. The search list fills the
        /// left panel, which starts 360 pixels wide and keeps its width when the window is resized.
        /// The tool strip is added after the split so it is docked first and stays above it.
        /// </summary>
        private void InitializeComponent()
        {
            this.toolStrip = new ToolStrip();
            this.deleteButton = new ToolStripButton();
            this.split = new SplitContainer();
            this.searchList = new CustomerSearchListControl();
            this.createCustomer = new CreateCustomerControl();
            this.tabs = new TabControl();
            this.customerDetails = new CustomerDetailsControl();
            this.customerDefaults = new CustomerDefaultsControl();
            this.split.BeginInit();
            this.split.SuspendLayout();
            this.SuspendLayout();
            this.toolStrip.GripStyle = ToolStripGripStyle.Hidden;
            this.toolStrip.Items.Add(new ToolStripButton(Strings.NewCustomer.TrimEnd('.')) { Name = "New" });
            this.deleteButton.Name = "Delete";
            this.deleteButton.Text = "Delete";
            this.toolStrip.Items.Add(this.deleteButton);
            this.toolStrip.Items.Add(new ToolStripButton("Export to Excel") { Name = "ExportToExcel" });
            this.toolStrip.ItemClicked += toolStrip_ItemClicked;
            this.searchList.Name = "searchList";
            this.searchList.Dock = DockStyle.Fill;
            this.createCustomer.Name = "createCustomer";
            this.createCustomer.Dock = DockStyle.Fill;
            this.createCustomer.Visible = false;
            this.customerDetails.Name = "customerDetails";
            this.customerDefaults.Name = "customerDefaults";
            this.tabs.Name = "tabs";
            this.tabs.Dock = DockStyle.Fill;
            AddPage("details", "Details", this.customerDetails);
            AddPage("defaults", "Defaults", this.customerDefaults);
            this.turnoverJournal = new Alrato.Ff.App.UI.Journal.TurnoverJournalControl { Name = "turnoverJournal", ShowCustomerFilter = false };
            this.accountEntries = new Alrato.Ff.App.UI.Journal.AccountEntriesControl { Name = "accountEntries", ShowCustomerFilter = false };
            this.documentsJournal = new Alrato.Ff.App.UI.Journal.DocumentsJournalControl { Name = "documentsJournal", ShowCustomerFilter = false };
            this.turnoverPage = AddPage("turnover", "Turnover", this.turnoverJournal);
            this.accountPage = AddPage("account", "Account", this.accountEntries);
            this.journalPage = AddPage("journal", "Journal", this.documentsJournal);
            this.split.Name = "split";
            this.split.Dock = DockStyle.Fill;
            this.split.Panel1.Controls.Add(this.searchList);
            this.split.Panel2.Controls.Add(this.tabs);
            this.split.Panel2.Controls.Add(this.createCustomer);
            this.split.Size = new Size(1000, 575);
            this.split.SplitterDistance = 360;
            this.split.FixedPanel = FixedPanel.Panel1;
            this.Controls.Add(this.split);
            this.Controls.Add(this.toolStrip);
            this.Name = "CustomersControl";
            this.Size = new Size(1000, 600);
            this.split.EndInit();
            this.split.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
