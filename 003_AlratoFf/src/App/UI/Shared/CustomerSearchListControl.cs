/*
 * Lists customers in a grid bound through a WinfraDataSource, with a search box and a hidden link
 * to create the customer that was searched for. Typing sends Search to the
 * CustomerSearchListController, which answers through LoadCustomerList, SetSearchString,
 * SelectCustomer, SelectFirst and ShowCreateCustomer. The loading counter marks changes made by
 * the code itself, so that text and current-cell events raised meanwhile are not passed back as
 * user input; after a programmatic selection, ActivateSelected reports the new customer once,
 * comparing it with the active field. Header clicks, Enter, Escape and double clicks are turned
 * into controller calls for sorting, choosing, creating and cancelling.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Localization;
using Alrato.WinForms.Data;
using Alrato.WinForms.Editors;
using DataObjects.NET;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Alrato.Ff.App.UI.Shared
{
    /// <summary>
    /// The company's customers to pick from (the Customers area and the customer chooser of the
    /// document editors): a search box over a read-only grid of number, name and city, sorted by a
    /// click on the number or name header; a link offers to create the customer that was searched
    /// for when none is found.
    /// </summary>
    public class CustomerSearchListControl : ControlBase, ICustomerSearchListView
    {
        private TextBox search;
        private LinkLabel createCustomer;
        private WinfraGrid grid;
        private WinfraDataSource dataSource;
        /// <summary>
        /// The customer last reported through OnCustomerActivate, or null; used to report each
        /// change only once.
        /// </summary>
        private Customer active;
        /// <summary>
        /// Null until a header is clicked, then "Number" or "Name".
        /// </summary>
        private string sortKey;
        private bool descending;
        /// <summary>
        /// Nonzero while the code itself changes the search text, the data or the selection; the
        /// event handlers act only at zero, and every increment is undone in a finally block even
        /// if the change throws.
        /// </summary>
        private int loading;

        public CustomerSearchListControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new CustomerSearchListController(this);
        }

        public new CustomerSearchListController Controller
        {
            get { return (CustomerSearchListController) base.Controller; }
        }

        #endregion

        #region ICustomerSearchListView

        public void LoadCustomerList(QueryResult customers)
        {
            loading++;
            try
            {
                // Any current-cell change caused by the new rows is not reported; active keeps its
                // customer until SelectCustomer or SelectFirst runs ActivateSelected.
                dataSource.DataObjects = customers;
            }
            finally
            {
                loading--;
            }
        }

        public void SetSearchString(string text)
        {
            // Null counts as empty, so SetSearchString(null) on an empty box does nothing; any
            // real change is made under loading so TextChanged does not start another search.
            if (search.Text == (text ?? string.Empty))
                return;
            loading++;
            try
            {
                search.Text = text;
            }
            finally
            {
                loading--;
            }
        }

        public void SelectCustomer(Customer customer)
        {
            // A customer just created (its transaction still open) has no row until the reload
            // after the commit, which selects it; until then the selection stays.
            if (customer != null && customer.Session.Transaction != null && dataSource.GetDataRowByObjectId(customer.ID, dataSource.Rows) == null)
                return;
            loading++;
            try
            {
                grid.SelectedObject = customer;
            }
            finally
            {
                loading--;
            }
            // The set above was silent, so the changed selection is reported here, once and only
            // if it differs from active.
            ActivateSelected();
        }

        public void FocusSearch()
        {
            search.Focus();
            search.SelectAll();
        }

        public void SelectFirst()
        {
            loading++;
            try
            {
                // On an empty grid the selection becomes null; if a customer was active,
                // ActivateSelected then reports null.
                grid.SelectedObject = grid.Rows.Count == 0 ? null : ObjectOf(0);
            }
            finally
            {
                loading--;
            }
            ActivateSelected();
        }

        public bool ShowCreateCustomer
        {
            get { return createCustomer.Visible; }
            set
            {
                // The link text is rebuilt from the current search text on every set, even when
                // hiding: the NewCustomer text without its trailing dots, a colon, then the search
                // text.
                createCustomer.Text = string.Format("{0}: {1}", Strings.NewCustomer.TrimEnd('.'), search.Text);
                createCustomer.Visible = value;
            }
        }

        #endregion

        private DataObjects.NET.DataObject ObjectOf(int row)
        {
            object id = grid.Rows[row].Cells["ID"].Value;
            // Any ID cell value that is not a long, such as an empty cell, gives null instead of a
            // session lookup.
            return id is long ? grid.Session[(long) id] : null;
        }

        /// <summary>
        /// Tells the controller about a new current customer (the Customers area shows it).
        /// </summary>
        private void ActivateSelected()
        {
            var customer = grid.SelectedObject as Customer;
            if (customer == active)
                return;
            active = customer;
            Controller.OnCustomerActivate(customer);
        }

        private void grid_CurrentCellChanged(object sender, EventArgs e)
        {
            if (loading == 0)
                ActivateSelected();
        }

        private void grid_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            string key = grid.Columns[e.ColumnIndex].Name;
            if (key != "Number" && key != "Name")
                return;
            // First click on Name: Name is not yet the sort key, so ascending; a second click on
            // Name makes it descending, a third ascending again; then a click on Number starts
            // over at ascending.
            descending = key == sortKey && !descending;
            sortKey = key;
            // The columns sort programmatically, so the glyphs are set here by hand, cleared on
            // every column but the one clicked.
            foreach (DataGridViewColumn column in grid.Columns)
                column.HeaderCell.SortGlyphDirection = column.Name != key ? SortOrder.None
                    : descending ? SortOrder.Descending : SortOrder.Ascending;
            // The grid does not reorder its rows itself; the sort is left to the controller.
            Controller.OnSortChange(key, descending);
        }

        private void search_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Enter:
                    e.Handled = true;
                    // When the create link is showing, Enter asks for the unknown customer even if
                    // a row is selected.
                    if (createCustomer.Visible)
                        Controller.OnRequestUnknownCustomer(search.Text);
                    else if (grid.SelectedObject != null)
                        Controller.OnCustomerDoubleClick((Customer) grid.SelectedObject);
                    break;
                case Keys.Escape:
                    // Handled takes the controller's answer, so an Escape the controller does not
                    // take is left unhandled.
                    e.Handled = Controller.OnCancel();
                    break;
                case Keys.Down:
                    // Moves focus to the grid so the arrow keys then move between rows.
                    e.Handled = true;
                    grid.Focus();
                    break;
            }
        }

        private void grid_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter && grid.SelectedObject != null)
            {
                e.Handled = true;
                Controller.OnCustomerDoubleClick((Customer) grid.SelectedObject);
            }
            else if (e.KeyCode == Keys.Escape)
                e.Handled = Controller.OnCancel();
        }

        /// <summary>
        /// The City column is the custom field "custom#City", a read-only string read from the
        /// billing address (null when there is none); Rebuild runs before binding, so the grid's
        /// column lookups by name find their columns. Because docking works backwards through the
        /// order of Controls, the search box ends up on top, the link below it, and the grid fills
        /// the rest.
        /// </summary>
        private void InitializeComponent()
        {
            this.search = new TextBox();
            this.createCustomer = new LinkLabel();
            this.grid = new WinfraGrid();
            this.dataSource = new WinfraDataSource();
            this.SuspendLayout();
            this.search.Name = "search";
            this.search.Dock = DockStyle.Top;
            this.search.TextChanged += (s, e) => { if (loading == 0) Controller.Search(search.Text, true); };
            this.search.KeyDown += search_KeyDown;
            this.createCustomer.Name = "unknownCustomer";
            this.createCustomer.Dock = DockStyle.Top;
            this.createCustomer.Visible = false;
            this.createCustomer.LinkClicked += (s, e) => Controller.OnRequestUnknownCustomer(search.Text);
            this.dataSource.WinfraBand.ObjectType = typeof(Customer);
            this.dataSource.WinfraBand.Fields.AddRange(new[] { "ID", "Number", "Name", "custom#City" });
            this.dataSource.ResolveCustomFieldName += (s, e) => { e.PropertyType = typeof(string); e.ReadOnly = true; };
            this.dataSource.ResolveCustomFieldValue += (s, e) =>
            {
                Address address = ((Customer) e.Object).BillingAddress;
                e.Value = address == null ? null : address.City;
            };
            this.dataSource.Rebuild();
            this.grid.Name = "grid";
            this.grid.Dock = DockStyle.Fill;
            this.grid.DisplayLayout.Override.AllowAddNew = AllowAddNew.No;
            this.grid.DisplayLayout.Override.AllowUpdate = DefaultableBoolean.False;
            this.grid.DisplayLayout.Override.AllowDelete = DefaultableBoolean.False;
            this.grid.AllowCopyPaste = false;
            this.grid.RowHeadersVisible = false;
            this.grid.MultiSelect = false;
            this.grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.grid.DataSource = this.dataSource;
            this.grid.Columns["ID"].Visible = false;
            this.grid.Columns["Number"].HeaderText = Strings.ExportCustomersNumber;
            this.grid.Columns["Name"].HeaderText = Strings.ExportCustomersName;
            this.grid.Columns["Name"].FillWeight = 300;
            this.grid.Columns["City"].HeaderText = Strings.ExportCustomersAdrCity;
            foreach (DataGridViewColumn column in this.grid.Columns)
                column.SortMode = DataGridViewColumnSortMode.Programmatic;
            this.grid.ColumnHeaderMouseClick += grid_ColumnHeaderMouseClick;
            this.grid.CurrentCellChanged += grid_CurrentCellChanged;
            this.grid.CellDoubleClick += (s, e) =>
            {
                if (e.RowIndex >= 0 && grid.SelectedObject != null)
                    Controller.OnCustomerDoubleClick((Customer) grid.SelectedObject);
            };
            this.grid.KeyDown += grid_KeyDown;
            this.Controls.Add(this.grid);
            this.Controls.Add(this.createCustomer);
            this.Controls.Add(this.search);
            this.Name = "CustomerSearchListControl";
            this.Size = new Size(400, 300);
            this.ResumeLayout(false);
        }
    }
}
