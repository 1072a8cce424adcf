/*
 * Keeps a journal list's filter boxes and its read-only voucher grid in step with a
 * JournalController. User changes to the dates, customer and status go to the controller. Values
 * the controller pushes back (dates, selection, customer) are applied under the loading counter,
 * so they are not echoed back to it. The controller sets the query with SetQueryString and chooses
 * which customer columns show with SetColumnsMode. Subclasses call AddTool, AddJournalTools,
 * SetColumns, SetFormat and SetStatusFilter while initializing. Tool enablement is recomputed
 * after every reload, every selection change and every added tool.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Alrato.Ff.App.Logic.Journal;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Localization;
using Alrato.WinForms.Data;
using Alrato.WinForms.Editors;
using Infragistics.Win;
using Infragistics.Win.UltraWinDataSource;
using Infragistics.Win.UltraWinGrid;
using DataObjects.NET;

namespace Alrato.Ff.App.UI.Journal
{
    /// <summary>
    /// Base of the journal lists: the period (an unchecked date leaves that end open), the customer
    /// and, where the journal has one, the status above a read-only grid of the vouchers the
    /// controller's query gives (several may be selected), with a tool strip whose clicks go to the
    /// controller by the item's name; a double click opens the voucher. The customer's columns are
    /// hidden while the journal is of one customer. The journal's print, preview and export are
    /// enabled while the list has rows, the other tools (they act on the selected vouchers) while
    /// some are selected.
    /// </summary>
    public class JournalControlBase : ControlBase, IJournalView
    {
        protected ToolStrip toolStrip;
        protected FlowLayoutPanel filters;
        protected ComboBox status;
        protected WinfraGrid grid;
        protected WinfraDataSource dataSource;
        private DateTimePicker from;
        private DateTimePicker to;
        private Label customerLabel;
        private ComboBox customer;
        private Label statusLabel;
        /// <summary>
        /// Starts empty, so SetColumnsMode hides nothing until SetColumns has named the customer
        /// columns.
        /// </summary>
        private string[] customerColumns = new string[0];
        /// <summary>
        /// The tools enabled by whether the list has rows rather than by the selection; only the
        /// three added by AddJournalTools are here.
        /// </summary>
        private readonly List<ToolStripItem> journalTools = new List<ToolStripItem>();
        /// <summary>
        /// A counter rather than a flag, so nested guards unwind correctly, for example
        /// ShowCustomer running inside customer_DropDown's guard. While it is above zero, the
        /// filter handlers do not write to the controller and SelectedItemsChanged is not raised.
        /// </summary>
        private int loading;

        public JournalControlBase()
        {
            InitializeComponent();
            // The control listens to its own event so the tools follow every reported selection
            // change.
            SelectedItemsChanged += (s, e) => UpdateTools();
        }

        /// <summary>
        /// The cast requires each subclass's controller to derive from JournalController.
        /// </summary>
        protected JournalController Journal
        {
            get { return (JournalController) base.Controller; }
        }

        /// <summary>
        /// Shows or hides the customer filter (a journal of one customer, set by its area, has none).
        /// </summary>
        public bool ShowCustomerFilter
        {
            get { return customer.Visible; }
            set { customer.Visible = customerLabel.Visible = value; }
        }

        /// <summary>
        /// Shows or hides the tool strip (an embedded list that only selects has none).
        /// </summary>
        public bool ShowTools
        {
            get { return toolStrip.Visible; }
            set { toolStrip.Visible = value; }
        }

        #region IJournalView

        public event EventHandler SelectedItemsChanged;

        public void SetQueryString(string query)
        {
            // Braces in the query are doubled and a {0} placeholder is appended, the escaping used
            // by format strings. For example, "a {b}" becomes "a {{b}} {0}".
            dataSource.SelectCommand = query.Replace("{", "{{").Replace("}", "}}") + " {0}";
        }

        public void SetColumnsMode(JournalController.ColumnsMode mode)
        {
            foreach (string key in customerColumns)
                grid.Columns[key].Visible = mode == JournalController.ColumnsMode.All;
            // Re-syncs the customer box with the controller; a null customer matches the "All"
            // entry, which is always the first item.
            ShowCustomer(Journal.Customer);
        }

        public List<Voucher> SelectedItems
        {
            get
            {
                var items = new List<Voucher>();
                QueryResult selected = grid.SelectedObjects;
                if (selected != null)
                    foreach (DataObjects.NET.DataObject item in selected)
                        items.Add((Voucher) item);
                return items;
            }
        }

        public List<Voucher> AllItems
        {
            get
            {
                var items = new List<Voucher>();
                QueryResult all = dataSource.DataObjects;
                if (all != null)
                    foreach (DataObjects.NET.DataObject item in all)
                        items.Add((Voucher) item);
                return items;
            }
        }

        public DateTime? From
        {
            get { return GetDate(from); }
            set { SetDate(from, value); }
        }

        public DateTime? To
        {
            get { return GetDate(to); }
            set { SetDate(to, value); }
        }

        public void SelectItems(IList<Voucher> items)
        {
            // The guard keeps the grid's SelectionChanged, which fires once per cleared or
            // selected row, from raising SelectedItemsChanged. Vouchers not in the loaded rows are
            // skipped, and the first one found becomes the active row. For example, with three
            // vouchers of which the first is not loaded, the second becomes active.
            loading++;
            try
            {
                grid.ClearSelection();
                bool first = true;
                foreach (Voucher item in items)
                {
                    UltraDataRow row = dataSource.GetDataRowByObjectId(item.ID, dataSource.Rows);
                    if (row == null)
                        continue;
                    if (first)
                        grid.ActiveRow = grid.Rows.GetRowWithListIndex(row.Index);
                    first = false;
                    grid.Rows.GetRowWithListIndex(row.Index).Selected = true;
                }
            }
            finally
            {
                loading--;
            }
            // Raised once, after the finally block has brought loading back to zero, so it reports
            // the final selection.
            OnSelectedItemsChanged();
        }

        #endregion

        /// <summary>
        /// Shows objectType's fields (captions after them, in order) as the grid's columns; the
        /// customer's are the ones hidden in a journal of one customer.
        /// </summary>
        protected void SetColumns(Type objectType, string[] fields, string[] captions, params string[] customerFields)
        {
            dataSource.WinfraBand.ObjectType = objectType;
            // ID is bound first and then hidden. Captions pair with fields by index, so there must
            // be at least as many captions as fields.
            dataSource.WinfraBand.Fields.Add("ID");
            dataSource.WinfraBand.Fields.AddRange(fields);
            dataSource.Rebuild();
            grid.DataSource = dataSource;
            grid.Columns["ID"].Visible = false;
            for (int i = 0; i < fields.Length; i++)
                grid.Columns[fields[i]].HeaderText = captions[i];
            // The customer fields must be among the bound fields, since SetColumnsMode looks them
            // up by key in grid.Columns.
            customerColumns = customerFields;
        }

        protected void SetFormat(string format, params string[] keys)
        {
            foreach (string key in keys)
            {
                // For example, "N2" shows 1234.5 as 1,234.50 in the current culture,
                // right-aligned.
                grid.Columns[key].DefaultCellStyle.Format = format;
                grid.Columns[key].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            }
        }

        protected ToolStripButton AddTool(string key, string caption)
        {
            var button = new ToolStripButton(caption) { Name = key };
            toolStrip.Items.Add(button);
            // Each new button is enabled at once by the same rule as the rest, so it starts
            // disabled on an empty list.
            UpdateTools();
            return button;
        }

        /// <summary>
        /// The tools of every journal: delete, the journal's report printed or previewed, Excel export.
        /// </summary>
        protected void AddJournalTools()
        {
            journalTools.Add(AddTool("PrintJournal", "Print journal"));
            journalTools.Add(AddTool("PrintPreviewJournal", "Preview journal"));
            journalTools.Add(AddTool("ExportToExcel", "Export to Excel"));
            // Delete is not put in journalTools, so it is enabled by the selection, not by the row
            // count.
            AddTool("Delete", "Delete");
            UpdateTools();
        }

        /// <summary>
        /// Offers the values of the status enum (first "All", which is null) and calls set with the
        /// one chosen; current is shown first.
        /// </summary>
        protected void SetStatusFilter(Type enumType, object current, Action<object> set)
        {
            // The selection is made before the SelectedIndexChanged handler is attached, so
            // showing the current value does not call set. A null current value selects "All"; a
            // boxed enum equals the listed value of the same member.
            status.Items.Add(new FilterItem(null, "All"));
            foreach (Enum value in Enum.GetValues(enumType))
                status.Items.Add(new FilterItem(value, Alrato.Data.Settings.GetEnumAlias(value)));
            foreach (FilterItem item in status.Items)
                if (Equals(item.Value, current))
                    status.SelectedItem = item;
            status.SelectedIndexChanged += delegate
            {
                if (loading == 0)
                    set(((FilterItem) status.SelectedItem).Value);
            };
            // The status box and its label stay hidden unless a journal calls this method.
            status.Visible = statusLabel.Visible = true;
        }

        /// <summary>
        /// Called after each load of the list.
        /// </summary>
        protected virtual void OnItemsLoaded()
        {
        }

        protected virtual void OnToolClick(string key)
        {
            Journal.OnToolClick(key);
        }

        private void UpdateTools()
        {
            // For example, with five rows and none selected, Print journal is enabled and Delete
            // is disabled; with no rows, every tool is disabled.
            bool rows = dataSource.Rows.Count > 0;
            bool selected = rows && SelectedItems.Count > 0;
            foreach (ToolStripItem item in toolStrip.Items)
                item.Enabled = journalTools.Contains(item) ? rows : selected;
        }

        private void OnSelectedItemsChanged()
        {
            if (loading == 0 && SelectedItemsChanged != null)
                SelectedItemsChanged(this, EventArgs.Empty);
        }

        private static DateTime? GetDate(DateTimePicker picker)
        {
            // An unchecked picker means that end of the period is open; a checked one gives only
            // its date part.
            return picker.Checked ? picker.Value.Date : (DateTime?) null;
        }

        private void SetDate(DateTimePicker picker, DateTime? value)
        {
            loading++;
            try
            {
                // A null value leaves the picker's last date in place and only unchecks it.
                if (value.HasValue)
                    picker.Value = value.Value;
                picker.Checked = value.HasValue;
            }
            finally
            {
                loading--;
            }
        }

        /// <summary>
        /// A changed date, or a date's box checked or cleared (which raises no ValueChanged here),
        /// goes to the controller.
        /// </summary>
        private void date_Changed(object sender, EventArgs e)
        {
            if (loading != 0)
                return;
            // Comparing with the controller's value means a change is pushed once, even though
            // ValueChanged, MouseUp and KeyUp can all fire for one user action.
            if (sender == from && From != Journal.From)
                Journal.From = From;
            else if (sender == to && To != Journal.To)
                Journal.To = To;
        }

        /// <summary>
        /// The company's customers are listed when the list is opened.
        /// </summary>
        private void customer_DropDown(object sender, EventArgs e)
        {
            CompanyProfile profile = Journal.Context.CompanyProfile;
            // The current choice is kept before the list is rebuilt; it is null for "All".
            Customer selected = ((FilterItem) customer.SelectedItem).Value as Customer;
            loading++;
            try
            {
                customer.Items.Clear();
                customer.Items.Add(new FilterItem(null, "All"));
                // Without a company profile, only "All" is offered.
                if (profile != null)
                    foreach (Customer c in profile.Customers)
                        customer.Items.Add(new FilterItem(c, c.Name));
                // Restores the remembered choice; if that customer is not among the profile's
                // customers, ShowCustomer adds it back.
                ShowCustomer(selected);
            }
            finally
            {
                loading--;
            }
        }

        private void ShowCustomer(Customer value)
        {
            loading++;
            try
            {
                foreach (FilterItem item in customer.Items)
                    if (Equals(item.Value, value))
                    {
                        customer.SelectedItem = item;
                        return;
                    }
                // A customer missing from the list, for example one set by the controller before
                // the list was ever opened, is added as an entry so it can be shown.
                var added = new FilterItem(value, value.Name);
                customer.Items.Add(added);
                customer.SelectedItem = added;
            }
            finally
            {
                loading--;
            }
        }

        /// <summary>
        /// An entry of a filter list: its value (null for all) and text.
        /// </summary>
        protected class FilterItem
        {
            public readonly object Value;
            private readonly string text;

            public FilterItem(object value, string text)
            {
                Value = value;
                this.text = text;
            }

            /// <summary>
            /// The combo boxes have no DisplayMember, so they display this text.
            /// </summary>
            public override string ToString()
            {
                return text;
            }
        }

        private void grid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Enums are shown by their alias and dates as short date strings in the current
            // culture. FormattingApplied tells the grid that the cell's value is already
            // formatted.
            var value = e.Value as Enum;
            if (value != null)
            {
                e.Value = Alrato.Data.Settings.GetEnumAlias(value);
                e.FormattingApplied = true;
            }
            else if (e.Value is DateTime)
            {
                e.Value = ((DateTime) e.Value).ToShortDateString();
                e.FormattingApplied = true;
            }
        }

        private void grid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            var voucher = grid.SelectedObject as Voucher;
            // A row index of -1 is the column header row, so double clicks there open nothing.
            if (e.RowIndex >= 0 && voucher != null)
                Journal.OnDoubleClick(voucher);
        }

        private static Label FilterLabel(string text)
        {
            return new Label { Text = text, AutoSize = true, Anchor = AnchorStyles.Left, Margin = new Padding(6, 6, 0, 0) };
        }

        /// <summary>
        /// The customer box starts with only "All", selected before its SelectedIndexChanged
        /// handler is attached, and the customers are loaded when the box is opened. The grid is
        /// added first and the tool strip last, so the tool strip docks at the top, the filters
        /// below it, and the grid fills the rest.
        /// </summary>
        private void InitializeComponent()
        {
            this.toolStrip = new ToolStrip();
            this.filters = new FlowLayoutPanel();
            this.from = new DateTimePicker();
            this.to = new DateTimePicker();
            this.customerLabel = FilterLabel("Customer");
            this.customer = new ComboBox();
            this.status = new ComboBox();
            this.grid = new WinfraGrid();
            this.dataSource = new WinfraDataSource();
            this.SuspendLayout();
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.GripStyle = ToolStripGripStyle.Hidden;
            this.toolStrip.ItemClicked += (s, e) => OnToolClick(e.ClickedItem.Name);
            this.from.Name = "from";
            this.from.Format = DateTimePickerFormat.Short;
            this.from.ShowCheckBox = true;
            this.from.Checked = false;
            this.from.Width = 130;
            this.from.ValueChanged += date_Changed;
            this.from.MouseUp += date_Changed;
            this.from.KeyUp += date_Changed;
            this.to.Name = "to";
            this.to.Format = DateTimePickerFormat.Short;
            this.to.ShowCheckBox = true;
            this.to.Checked = false;
            this.to.Width = 130;
            this.to.ValueChanged += date_Changed;
            this.to.MouseUp += date_Changed;
            this.to.KeyUp += date_Changed;
            this.customer.Name = "customer";
            this.customer.DropDownStyle = ComboBoxStyle.DropDownList;
            this.customer.Width = 200;
            this.customer.Items.Add(new FilterItem(null, "All"));
            this.customer.SelectedIndex = 0;
            this.customer.DropDown += customer_DropDown;
            this.customer.SelectedIndexChanged += delegate
            {
                if (loading == 0)
                    Journal.Customer = (Customer) ((FilterItem) customer.SelectedItem).Value;
            };
            this.status.Name = "status";
            this.status.DropDownStyle = ComboBoxStyle.DropDownList;
            this.status.Width = 120;
            this.status.Visible = false;
            this.statusLabel = FilterLabel(Strings.ExportJournalStatus);
            this.statusLabel.Visible = false;
            this.filters.Name = "filters";
            this.filters.Dock = DockStyle.Top;
            this.filters.AutoSize = true;
            this.filters.WrapContents = true;
            this.filters.Controls.Add(FilterLabel("From"));
            this.filters.Controls.Add(this.from);
            this.filters.Controls.Add(FilterLabel("To"));
            this.filters.Controls.Add(this.to);
            this.filters.Controls.Add(this.customerLabel);
            this.filters.Controls.Add(this.customer);
            this.filters.Controls.Add(this.statusLabel);
            this.filters.Controls.Add(this.status);
            this.grid.Name = "grid";
            this.grid.Dock = DockStyle.Fill;
            this.grid.DisplayLayout.Override.AllowAddNew = AllowAddNew.No;
            this.grid.DisplayLayout.Override.AllowUpdate = DefaultableBoolean.False;
            this.grid.DisplayLayout.Override.AllowDelete = DefaultableBoolean.False;
            this.grid.AllowCopyPaste = false;
            this.grid.RowHeadersVisible = false;
            this.grid.MultiSelect = true;
            this.grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.grid.SelectionChanged += (s, e) => OnSelectedItemsChanged();
            this.grid.CellFormatting += grid_CellFormatting;
            this.grid.CellDoubleClick += grid_CellDoubleClick;
            this.dataSource.AfterReload += (s, e) => { UpdateTools(); OnItemsLoaded(); };
            this.Controls.Add(this.grid);
            this.Controls.Add(this.filters);
            this.Controls.Add(this.toolStrip);
            this.Size = new Size(900, 500);
            this.ResumeLayout(false);
        }
    }
}
