/*
 * A WinForms control that stacks three full-size pages and shows one at a time through Show: the
 * chosen customer as a label with Choose and New buttons, a customer search list, and a
 * new-customer form. Its CustomerChooserController, which the base class obtains through
 * CreateController, receives the button clicks and the label's double click, and calls back
 * ShowSearchList, ShowCreateCustomer, LoadCustomer and EndEdit. ReadOnly disables both buttons and
 * brings the customer page back, and while it is set the two Show methods do nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Localization;

namespace Alrato.Ff.App.UI.Shared
{
    /// <summary>
    /// The customer of a document: shows the chosen customer (number, name, billing address) with
    /// Choose and New; Choose turns the control into the customer search list, New into the form for
    /// a new customer, until a customer is chosen or created, or the user cancels.
    /// </summary>
    public class CustomerChooserControl : ControlBase, ICustomerChooserView
    {
        private Panel customerPanel;
        private Label customerLabel;
        private FlowLayoutPanel buttons;
        private Button choose;
        private Button addCustomer;
        private CustomerSearchListControl searchList;
        private CreateCustomerControl createCustomer;
        private bool readOnly;

        public CustomerChooserControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new CustomerChooserController(this);
        }

        /// <summary>
        /// Hides the base property with a typed one, so callers reach the chooser controller's own
        /// members without a cast.
        /// </summary>
        public new CustomerChooserController Controller
        {
            get { return (CustomerChooserController) base.Controller; }
        }

        #endregion

        #region ICustomerChooserView

        public void ShowSearchList()
        {
            // The search page stays closed in read-only mode even when the controller asks for it.
            if (readOnly)
                return;
            Show(searchList);
            searchList.FocusSearch();
        }

        public void LoadCustomer(Customer customer)
        {
            if (customer == null)
            {
                customerLabel.Text = string.Empty;
                return;
            }
            // Builds the text as the number line, then the name with each "\n" widened to "\r\n"
            // to match the separators, then a line break; the billing address label is appended
            // only if there is one, so without an address the text ends in a line break.
            string text = customer.NumberFormatted + "\r\n" + customer.NameWithSalutation.Replace("\n", "\r\n") + "\r\n";
            if (customer.BillingAddress != null)
                text += customer.BillingAddress.AsLabel;
            customerLabel.Text = text;
        }

        public CustomerSearchListController SearchList
        {
            get { return searchList.Controller; }
        }

        public CreateCustomerController CreateCustomer
        {
            get { return createCustomer.Controller; }
        }

        public bool ReadOnly
        {
            get { return readOnly; }
            set
            {
                readOnly = value;
                // Both buttons are enabled exactly when the control is not read-only; turning
                // read-only on also closes an open search or new-customer page, while turning it
                // off leaves the page as it is.
                choose.Enabled = addCustomer.Enabled = !value;
                if (value)
                    Show(customerPanel);
            }
        }

        public void EndEdit()
        {
            // Only switches back to the customer page; the label keeps its text until LoadCustomer
            // sets it.
            Show(customerPanel);
        }

        public void ShowCreateCustomer()
        {
            if (readOnly)
                return;
            Show(createCustomer);
            createCustomer.FocusName();
        }

        #endregion

        /// <summary>
        /// Shows one of the three pages (the customer, the search list, the new customer form).
        /// </summary>
        private void Show(Control page)
        {
            // The page is matched by reference, so passing a control outside these three hides all
            // of them.
            foreach (Control control in new Control[] { customerPanel, searchList, createCustomer })
                control.Visible = control == page;
        }

        private void InitializeComponent()
        {
            this.customerPanel = new Panel();
            this.customerLabel = new Label();
            this.buttons = new FlowLayoutPanel();
            this.choose = new Button();
            this.addCustomer = new Button();
            this.searchList = new CustomerSearchListControl();
            this.createCustomer = new CreateCustomerControl();
            this.SuspendLayout();
            this.customerLabel.Name = "customerLabel";
            this.customerLabel.Dock = DockStyle.Fill;
            this.customerLabel.Padding = new Padding(3);
            this.customerLabel.DoubleClick += (s, e) => { if (!readOnly) Controller.SelectCustomer(); };
            this.choose.Name = "choose";
            this.choose.Text = Strings.Customer + "...";
            this.choose.AutoSize = true;
            this.choose.Click += (s, e) => Controller.SelectCustomer();
            this.addCustomer.Name = "addCustomer";
            this.addCustomer.Text = Strings.NewCustomer.TrimEnd('.');
            this.addCustomer.AutoSize = true;
            this.addCustomer.Click += (s, e) => Controller.AddCustomer();
            this.buttons.Dock = DockStyle.Bottom;
            this.buttons.AutoSize = true;
            this.buttons.Controls.AddRange(new Control[] { this.choose, this.addCustomer });
            this.customerPanel.Name = "customerPanel";
            this.customerPanel.Dock = DockStyle.Fill;
            this.customerPanel.Controls.Add(this.customerLabel);
            this.customerPanel.Controls.Add(this.buttons);
            this.searchList.Name = "searchList";
            this.searchList.Dock = DockStyle.Fill;
            this.searchList.Visible = false;
            this.createCustomer.Name = "createCustomer";
            this.createCustomer.Dock = DockStyle.Fill;
            this.createCustomer.Visible = false;
            this.Controls.Add(this.customerPanel);
            this.Controls.Add(this.searchList);
            this.Controls.Add(this.createCustomer);
            this.Name = "CustomerChooserControl";
            this.Size = new Size(320, 240);
            this.ResumeLayout(false);
        }
    }
}
