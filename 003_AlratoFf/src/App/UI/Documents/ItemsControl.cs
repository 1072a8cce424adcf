/*
 * Shows a document's lines in a grid bound to dataSource and passes what the user does to an
 * ItemsController that the derived grid makes. The controller drives the view through the
 * IItemsView members: it sets the query, product codes, units, selection, lock and tool states.
 * The grid reports back through ItemActivated, AddItem for a new row, focus changes, tool clicks
 * and the Add button. Typed cell text is converted before it reaches the item, and ID list columns
 * show names when formatted.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using Alrato.Ff.App.Logic.Documents;
using Alrato.Ff.App.Logic.Products;
using Alrato.Ff.App.UI.Products;
using Alrato.Ff.Core.Entities;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Alrato.Ff.App.UI.Documents
{
    /// <summary>
    /// Base of the item grids of the document editors: the document's lines (product code,
    /// description, quantity, unit; a sales grid adds its price columns), edited in the grid, a line
    /// typed in the last row added to the document; the item tools and the product list (a double
    /// click or Add puts the chosen product on a new line with the quantity given beside it).
    /// A grid of one kind of document gives its controller in CreateController.
    /// </summary>
    public class ItemsControl : GridControlBase, IItemsView
    {
        private SplitContainer split;
        private ProductSearchListControl productList;
        private FlowLayoutPanel addBar;
        private AmountEditor addProductQuantity;
        private Button addProduct;
        private ToolStripButton addProductsTool;
        private DataGridViewComboBoxColumn unitColumn;
        /// <summary>
        /// Codes offered while typing in a ProductCode cell; LoadProducts swaps in a new collection
        /// rather than filling this one, so only an edit started afterwards gets the new codes.
        /// </summary>
        private AutoCompleteStringCollection productCodes = new AutoCompleteStringCollection();
        /// <summary>
        /// The item last reported to the controller, so OnItemSelected is raised once per change of
        /// line and not for every cell move within the same line.
        /// </summary>
        private Item active;
        /// <summary>
        /// Kept so SetItemToolbarsEnabled leaves the item tools off while locked, whatever the
        /// caller asks for.
        /// </summary>
        private bool locked;

        public ItemsControl()
        {
            InitializeComponent();
        }

        public new ItemsController Controller
        {
            get { return (ItemsController) base.Controller; }
        }

        #region IItemsView

        public void SetSelectCommand(string command)
        {
            // The lines in their order on the document.
            dataSource.SelectCommand = command.Replace("{0}", "Order By {{Index}} {0}");
            // The rows change with the query, so the selection is checked again; the controller
            // hears about it only if the selected item differs from the one last reported.
            ItemActivated();
        }

        public void LoadProducts(IEnumerable<Product> products)
        {
            var codes = new AutoCompleteStringCollection();
            foreach (Product product in products)
                codes.Add(product.Code);
            productCodes = codes;
        }

        public void LoadUnits(IEnumerable<Unit> units)
        {
            // The empty first choice lets a line have no unit; the column holds the codes
            // themselves, since ChoiceColumn gave it no value or display member.
            var codes = new List<string> { string.Empty };
            foreach (Unit unit in units)
                codes.Add(unit.Code);
            SetChoices(unitColumn, codes);
        }

        public Item SelectedItem
        {
            get { return SelectedObject as Item; }
            set
            {
                // An item not yet among the loaded rows, looked up by ID, is added first so the
                // grid has a row to select.
                if (value != null && dataSource.GetDataRowByObjectId(value.ID, dataSource.Rows) == null)
                    dataSource.AddObject(value);
                grid.SelectedObject = value;
                ItemActivated();
            }
        }

        public virtual void SetLocked(bool locked)
        {
            this.locked = locked;
            // Locking blocks adding and editing lines; deleting in the grid is off in both states,
            // and the Delete tool goes to the controller instead.
            grid.DisplayLayout.Override.AllowAddNew = locked ? AllowAddNew.No : AllowAddNew.Yes;
            grid.DisplayLayout.Override.AllowUpdate = locked ? DefaultableBoolean.False : DefaultableBoolean.True;
            grid.DisplayLayout.Override.AllowDelete = DefaultableBoolean.False;
            addProductsTool.Enabled = !locked;
            // A locked document takes no new products, so the product list is hidden as well as
            // its tool disabled.
            if (locked)
                ShowAddProductList = false;
            // Applies the new lock to the item tools at once.
            UpdateTools();
        }

        public decimal? AddProductQuantity
        {
            get { return addProductQuantity.Amount; }
            set { addProductQuantity.Amount = value; }
        }

        public ProductSearchListController ProductList
        {
            get { return productList.Controller; }
        }

        public bool AddProductEnabled
        {
            get { return addProduct.Enabled; }
            set { addProduct.Enabled = value; }
        }

        public bool ShowAddProductList
        {
            get { return !split.Panel2Collapsed; }
            set
            {
                split.Panel2Collapsed = !value;
                addProductsTool.Checked = value;
            }
        }

        public void SetItemToolbarsEnabled(bool value)
        {
            // Add products is skipped because SetLocked alone enables it; every other tool is on
            // only when asked for and the document is not locked.
            foreach (ToolStripItem tool in toolStrip.Items)
                if (tool != addProductsTool)
                    tool.Enabled = value && !locked;
        }

        #endregion

        /// <summary>
        /// The kind of item the grid shows (its columns are fields of it).
        /// </summary>
        protected virtual Type ItemType
        {
            get { return typeof(Item); }
        }

        /// <summary>
        /// The item fields shown, with their captions; a sales grid adds its price fields.
        /// </summary>
        protected virtual void AddColumns(List<string> fields, List<string> captions)
        {
            fields.AddRange(new[] { "ProductCode", "Description", "Quantity", "UnitCode" });
            captions.AddRange(new[] { "Product", "Description", "Quantity", "Unit" });
        }

        protected override void OnToolClick(string key)
        {
            Controller.OnToolClick(key);
        }

        private void UpdateTools()
        {
            // The item tools act on the selected line, so they are on only while the grid has
            // focus and a line is selected.
            SetItemToolbarsEnabled(grid.Focused && SelectedItem != null);
        }

        private void ItemActivated()
        {
            Item item = SelectedItem;
            // The same item, null included, means there is nothing to report.
            if (item == active)
                return;
            active = item;
            Controller.OnItemSelected();
        }

        /// <summary>
        /// The grid hands on what was typed as text: numbers are read in the current culture, a
        /// choice of a list column by its text.
        /// </summary>
        private void grid_CellValuePushed(object sender, DataGridViewCellValueEventArgs e)
        {
            var text = e.Value as string;
            DataGridViewColumn column = grid.Columns[e.ColumnIndex];
            // Values that are not text pass through unchanged.
            if (text == null)
                return;
            // A list column keyed by IDs gets the ID whose name equals the text; the loop does not
            // stop, so with duplicate names the last one wins, and text matching no name stays as
            // typed.
            if (column is DataGridViewComboBoxColumn && ((DataGridViewComboBoxColumn) column).ValueMember == "Key")
            {
                foreach (KeyValuePair<long, string> choice in (IEnumerable<KeyValuePair<long, string>>) ((DataGridViewComboBoxColumn) column).DataSource)
                    if (choice.Value == text)
                        e.Value = choice.Key;
            }
            else if (column.ValueType == typeof(decimal) || column.ValueType == typeof(decimal?))
            {
                // All but digits, minus, point and comma is dropped, so "1 234,50 kg" becomes
                // "1234,50", read as 1234.50 in a culture whose decimal separator is a comma; text
                // with no digits at all becomes 0.
                string digits = string.Empty;
                foreach (char c in text)
                    if (char.IsDigit(c) || c == '-' || c == '.' || c == ',')
                        digits += c;
                e.Value = digits.Length == 0 ? 0m : decimal.Parse(digits, NumberStyles.Number, CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// A list column of IDs shows the name of the chosen one.
        /// </summary>
        private void grid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            var column = grid.Columns[e.ColumnIndex] as DataGridViewComboBoxColumn;
            // Only columns whose choices are ID/name pairs are translated; the unit column's plain
            // string choices and empty cells keep their value.
            var choices = column == null ? null : column.DataSource as IEnumerable<KeyValuePair<long, string>>;
            if (choices == null || e.Value == null)
                return;
            foreach (KeyValuePair<long, string> choice in choices)
                if (Equals(choice.Key, e.Value))
                {
                    e.Value = choice.Value;
                    // FormattingApplied tells the grid the name needs no further formatting.
                    e.FormattingApplied = true;
                }
        }

        private void grid_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            var box = e.Control as TextBox;
            if (box == null)
                return;
            // The grid can reuse one editing box across columns, so autocompletion is switched on
            // or off on every edit rather than only turned on for product codes.
            bool code = grid.CurrentCell != null && grid.Columns[grid.CurrentCell.ColumnIndex].Name == "ProductCode";
            box.AutoCompleteMode = code ? AutoCompleteMode.SuggestAppend : AutoCompleteMode.None;
            box.AutoCompleteSource = code ? AutoCompleteSource.CustomSource : AutoCompleteSource.None;
            if (code)
                box.AutoCompleteCustomSource = productCodes;
        }

        /// <summary>
        /// A list column in place of the grid's own one of the field.
        /// </summary>
        protected DataGridViewComboBoxColumn ChoiceColumn(string key, string valueMember, string displayMember)
        {
            // The key must name an existing column; its caption, value type and position carry
            // over to the new list column.
            DataGridViewColumn old = grid.Columns[key];
            var column = new DataGridViewComboBoxColumn();
            column.Name = key;
            column.HeaderText = old.HeaderText;
            column.ValueType = old.ValueType;
            column.ValueMember = valueMember;
            column.DisplayMember = displayMember;
            // Cells show the value as plain text, without a drop-down button, until edited.
            column.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
            int index = old.Index;
            grid.Columns.Remove(old);
            // Inserted at the old index so the column order from AddColumns stays.
            grid.Columns.Insert(index, column);
            return column;
        }

        /// <summary>
        /// The grid's rows keep the choices they were made with, so each is given the new ones.
        /// </summary>
        protected void SetChoices(DataGridViewComboBoxColumn column, object choices)
        {
            // Existing cells keep the choices they were created with, so each row's cell is given
            // the new ones; the column's serve rows added later.
            column.DataSource = choices;
            foreach (DataGridViewRow row in ((DataGridView) grid).Rows)
                ((DataGridViewComboBoxCell) row.Cells[column.Index]).DataSource = choices;
        }

        /// <summary>
        /// AddColumns and ItemType are virtual and called here, from the base constructor, so an
        /// override runs before the derived constructor body and can rely only on field
        /// initializers. New rows come from Controller.AddItem, and focus and current cell changes
        /// go to the controller. The grid is moved into the left panel of a split whose right
        /// panel, the product list with its quantity and Add button, starts collapsed.
        /// </summary>
        private void InitializeComponent()
        {
            this.split = new SplitContainer();
            this.productList = new ProductSearchListControl();
            this.addBar = new FlowLayoutPanel();
            this.addProductQuantity = new AmountEditor("addProductQuantity");
            this.addProduct = new Button();
            this.addProductsTool = AddTool("AddProducts", "Add products");
            this.addProductsTool.CheckOnClick = false;
            this.toolStrip.Items.Add(new ToolStripSeparator());
            AddTool("ChooseProduct", "Choose product");
            AddTool("InsertAbove", "Insert above");
            AddTool("MoveUp", "Move up");
            AddTool("MoveDown", "Move down");
            AddTool("Duplicate", "Duplicate");
            AddTool("Delete", "Delete");
            AddTool("SaveAsProduct", "Save as product");
            var fields = new List<string>();
            var captions = new List<string>();
            AddColumns(fields, captions);
            SetColumns(ItemType, fields.ToArray(), captions.ToArray());
            this.unitColumn = ChoiceColumn("UnitCode", null, null);
            grid.Columns["Description"].FillWeight = 300;
            grid.DisplayLayout.Override.AllowDelete = DefaultableBoolean.False;
            dataSource.CreateDataObject += (s, e) => e.DataObject = Controller.AddItem();
            grid.CurrentCellChanged += (s, e) => ItemActivated();
            grid.CellValuePushed += grid_CellValuePushed;
            grid.EditingControlShowing += grid_EditingControlShowing;
            grid.CellFormatting += grid_CellFormatting;
            grid.Enter += (s, e) => Controller.OnGridHasFocusChanged(true);
            grid.Leave += (s, e) => Controller.OnGridHasFocusChanged(false);
            // The grid and its tools beside the product list (shown by Add products).
            this.Controls.Remove(this.grid);
            this.split.Name = "split";
            this.split.Dock = DockStyle.Fill;
            this.split.Panel1.Controls.Add(this.grid);
            this.split.Panel2.Controls.Add(this.productList);
            this.split.Panel2.Controls.Add(this.addBar);
            this.split.Panel2Collapsed = true;
            this.productList.Name = "productList";
            this.productList.Dock = DockStyle.Fill;
            this.addBar.Dock = DockStyle.Bottom;
            this.addBar.AutoSize = true;
            this.addBar.Controls.Add(new Label { Text = "Quantity", AutoSize = true, Anchor = AnchorStyles.Left });
            this.addBar.Controls.Add(this.addProductQuantity);
            this.addBar.Controls.Add(this.addProduct);
            this.addProduct.Name = "addProduct";
            this.addProduct.Text = "Add";
            this.addProduct.Enabled = false;
            this.addProduct.Click += (s, e) => Controller.OnAddProduct();
            this.Controls.Add(this.split);
            this.split.BringToFront();
            this.Size = new System.Drawing.Size(700, 250);
        }
    }
}
