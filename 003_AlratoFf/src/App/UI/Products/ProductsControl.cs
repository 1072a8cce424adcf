/*
 * Edits products in the base class's grid. Besides the product properties, the grid has custom
 * VatGroup, Price and PriceIsGross fields, which this control resolves and writes against the
 * price list chosen in the combo box. The controller supplies units, VAT groups, price lists, the
 * query and new products. The control reports searches, tool clicks, the active product,
 * price-list changes and focus back to the controller. The priceList field is the state the
 * custom-field handlers share; choosing another list reloads the data source so every row is
 * resolved again. Typed amounts are cleaned in CellValuePushed before the data source stores them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Products;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Localization;
using Alrato.WinForms.Data;

namespace Alrato.Ff.App.UI.Products
{
    /// <summary>
    /// The product catalogue: products edited in the grid (a new one in its last row), unit and VAT
    /// group chosen from lists, the unit price and its gross flag in the price list chosen at the top;
    /// the search box narrows the list by code or description.
    /// </summary>
    public class ProductsControl : GridControlBase, IProductsView
    {
        private ToolStripButton deleteButton;
        private TextBox search;
        private ComboBox priceLists;
        private FlowLayoutPanel filterPanel;
        private DataGridViewComboBoxColumn unitColumn;
        private DataGridViewComboBoxColumn vatGroupColumn;
        /// <summary>
        /// Holds the groups offered in the VAT list, in the same order as their names. A chosen
        /// name is mapped back to a group only through this list, so a group filtered out for the
        /// zone cannot be set.
        /// </summary>
        private readonly List<VatGroup> vatGroups = new List<VatGroup>();
        /// <summary>
        /// Stays null until a list is chosen. While it is null, Price shows empty, PriceIsGross
        /// shows false, and any price edit is dropped.
        /// </summary>
        private PriceList priceList;
        /// <summary>
        /// Holds the product last reported to the controller, so cell moves within one row do not
        /// report it again.
        /// </summary>
        private Product active;

        public ProductsControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new ProductsController(this);
        }

        public new ProductsController Controller
        {
            get { return (ProductsController) base.Controller; }
        }

        #endregion

        #region IProductsView

        /// <summary>
        /// Setting a product that the list does not show (one just made elsewhere) adds it first.
        /// </summary>
        public Product SelectedProduct
        {
            get { return SelectedObject as Product; }
            set
            {
                // Looks the product up by ID among the rows already loaded.
                if (value != null && dataSource.GetDataRowByObjectId(value.ID, dataSource.Rows) == null)
                    dataSource.AddObject(value);
                grid.SelectedObject = value;
            }
        }

        public void LoadUnits(IEnumerable<Unit> units)
        {
            // The leading empty entry lets a product have no unit. For example, the units PCS and
            // KG give the choices "", "PCS" and "KG".
            var codes = new List<string> { string.Empty };
            foreach (Unit unit in units)
                codes.Add(unit.Code);
            SetChoices(unitColumn, codes);
        }

        public bool DeleteEnabled
        {
            get { return deleteButton.Enabled; }
            set { deleteButton.Enabled = value; }
        }

        public void SelectPriceList(PriceList priceList)
        {
            // If this changes the selection, SelectedIndexChanged fires, so the grid reloads with
            // the prices of the new list.
            priceLists.SelectedItem = priceList;
        }

        public void LoadPriceLists(CompanyProfile companyProfile)
        {
            // The box shows no selection after the reload until SelectPriceList chooses one.
            priceLists.Items.Clear();
            foreach (PriceList list in companyProfile.PriceLists)
                priceLists.Items.Add(list);
        }

        public void SetQueryString(string query)
        {
            // Doubling the braces keeps any braces in the query literal when the command is used
            // as a format string, which leaves the appended {0} as the only placeholder.
            dataSource.SelectCommand = query.Replace("{", "{{").Replace("}", "}}") + " {0}";
        }

        /// <summary>
        /// Offers (by name) the groups that have a VAT code in the zone today, all without a zone.
        /// </summary>
        public void LoadVatGroups(IEnumerable<VatGroup> vatGroups, VatZone vatZone)
        {
            var names = new List<string>();
            this.vatGroups.Clear();
            foreach (VatGroup group in vatGroups)
                if (vatZone == null || vatZone.GetCode(group, DateTime.Today, true) != null)
                {
                    this.vatGroups.Add(group);
                    names.Add(group.Name);
                }
            SetChoices(vatGroupColumn, names);
        }

        public void SetCurrencyFormat(string formatString, string editMask, string editMaskDetailed)
        {
            // Cost and price share the currency display format.
            grid.Columns["UnitCost"].DefaultCellStyle.Format = formatString;
            grid.Columns["Price"].DefaultCellStyle.Format = formatString;
        }

        #endregion

        protected override void OnToolClick(string key)
        {
            // New is handled here rather than by the controller. The grid is focused and a row is
            // added to the first band; the data source gets that row's object from its
            // CreateDataObject handler, which calls Controller.CreateProduct.
            if (key == "New")
            {
                grid.Focus();
                grid.DisplayLayout.Bands[0].AddNew();
            }
            else
                Controller.OnToolClick(key);
        }

        private void grid_CurrentCellChanged(object sender, EventArgs e)
        {
            var product = SelectedProduct;
            // Only a change of product, including to or from none, goes on to the controller.
            if (product == active)
                return;
            active = product;
            Controller.OnProductActivate(product);
        }

        private void priceLists_SelectedIndexChanged(object sender, EventArgs e)
        {
            priceList = priceLists.SelectedItem as PriceList;
            // Reload rebuilds the rows, so the selected product is remembered first and selected
            // again afterwards. The controller is told last, after the grid shows the new prices.
            Product product = SelectedProduct;
            dataSource.Reload();
            grid.SelectedObject = product;
            Controller.OnPriceListChanged(priceList);
        }

        #region VAT group and price columns

        private void dataSource_ResolveCustomFieldName(object sender, CustomFieldNameEventArgs e)
        {
            // Price is a nullable decimal so it can show empty, and VatGroup is shown by its name.
            // The only other custom field, PriceIsGross, is a bool.
            e.PropertyType = e.RequestedFieldName == "Price" ? typeof(decimal?) : e.RequestedFieldName == "VatGroup" ? typeof(string) : typeof(bool);
        }

        /// <summary>
        /// The VAT group by its name; the price the chosen list gives the product (its own,
        /// inherited or from the markup).
        /// </summary>
        private void dataSource_ResolveCustomFieldValue(object sender, CustomFieldValueEventArgs e)
        {
            if (e.FieldName == "VatGroup")
            {
                VatGroup group = ((Product) e.Object).VatGroup;
                e.Value = group == null ? null : group.Name;
                return;
            }
            // These defaults are used only when no price is found.
            decimal price = 0;
            bool gross = false;
            // With no list chosen, found is false, so Price shows null and PriceIsGross shows
            // false.
            bool found = priceList != null && priceList.ResolvePrice((Product) e.Object, out price, out gross);
            // PriceIsGross is true only when a price was found and that price is gross.
            if (e.FieldName == "Price")
                e.Value = found ? price : (decimal?) null;
            else
                e.Value = found && gross;
        }

        /// <summary>
        /// Sets the VAT group chosen by name; writes the product's own price in the chosen list (an
        /// emptied price leaves the product to the list's other prices).
        /// </summary>
        private void dataSource_UpdateCustomFieldValue(object sender, CustomFieldUpdateValueEventArgs e)
        {
            var product = (Product) e.Object;
            ProductPrice own;
            if (e.FieldName == "VatGroup")
            {
                // Names are compared exactly. With no match the group stays unchanged, and if two
                // groups share a name the later one wins.
                foreach (VatGroup group in vatGroups)
                    if (group.Name == (string) e.Value)
                        product.VatGroup = group;
                return;
            }
            // Without a chosen list there is nowhere to store a price, so the edit is dropped.
            if (priceList == null)
                return;
            // Only an emptied Price removes the product's own price, and only if it has one. An
            // emptied gross flag does not take this path.
            if (e.FieldName == "Price" && e.Value == null)
            {
                if (priceList.TryGetPrice(product, false, out own))
                    own.Remove();
                return;
            }
            // On the first edit of a product without its own price, the new own price is seeded
            // from the price it showed. For example, an inherited net 10.00 becomes an own net
            // 10.00, and ticking the gross flag then gives an own gross 10.00 instead of a zero
            // price.
            if (!priceList.TryGetPrice(product, false, out own))
            {
                decimal price;
                bool gross;
                bool found = priceList.ResolvePrice(product, out price, out gross);
                own = priceList.GetOrCreatePrice(product);
                if (found)
                {
                    own.UnitPrice = price;
                    own.UnitPriceIsGross = gross;
                }
            }
            if (e.FieldName == "Price")
                own.UnitPrice = Convert.ToDecimal(e.Value);
            else
                own.UnitPriceIsGross = Convert.ToBoolean(e.Value);
        }

        /// <summary>
        /// The grid hands on what was typed as text: amounts (shown in the currency's format) are
        /// read without their sign; text that is no amount is left for the save to refuse.
        /// </summary>
        private void grid_CellValuePushed(object sender, DataGridViewCellValueEventArgs e)
        {
            var text = e.Value as string;
            string key = grid.Columns[e.ColumnIndex].Name;
            // Only text typed into the two amount columns is cleaned; everything else passes
            // through unchanged.
            if (text != null && (key == "UnitCost" || key == "Price"))
            {
                string digits = string.Empty;
                // Keeps digits, signs and both separators, and drops currency symbols, letters and
                // spaces. For example, "1,234.50 $" becomes "1,234.50", which under an en-US
                // culture parses as 1234.50.
                foreach (char c in text)
                    if (char.IsDigit(c) || c == '-' || c == '.' || c == ',')
                        digits += c;
                decimal value;
                // Text with no digits at all becomes null; for Price, UpdateCustomFieldValue then
                // removes the product's own price.
                if (digits.Length == 0)
                    e.Value = null;
                else if (decimal.TryParse(digits, NumberStyles.Number, CultureInfo.CurrentCulture, out value))
                    e.Value = value;
            }
        }

        #endregion

        /// <summary>
        /// A list column in place of the grid's own one of the field.
        /// </summary>
        private DataGridViewComboBoxColumn ChoiceColumn(string key)
        {
            DataGridViewColumn old = grid.Columns[key];
            var column = new DataGridViewComboBoxColumn();
            column.Name = key;
            column.HeaderText = old.HeaderText;
            // The old column's value type is kept, so bound values still convert as before.
            column.ValueType = old.ValueType;
            // With this display style the cell shows no drop-down button until it is edited.
            column.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
            // The new column goes in at the old one's position, so the column order does not
            // change.
            int index = old.Index;
            grid.Columns.Remove(old);
            grid.Columns.Insert(index, column);
            return column;
        }

        /// <summary>
        /// The grid's rows keep the choices they were made with, so each is given the new ones.
        /// </summary>
        private void SetChoices(DataGridViewComboBoxColumn column, object choices)
        {
            column.DataSource = choices;
            foreach (DataGridViewRow row in ((DataGridView) grid).Rows)
                ((DataGridViewComboBoxCell) row.Cells[column.Index]).DataSource = choices;
        }

        /// <summary>
        /// The custom fields must be added and Rebuild called before their grid columns exist;
        /// ChoiceColumn then needs those columns, so it comes after the headers are set.
        /// SetChildIndex places the filter panel at index 1 among the controls, which fixes its
        /// place in the docking order.
        /// </summary>
        private void InitializeComponent()
        {
            this.search = new TextBox();
            this.priceLists = new ComboBox();
            this.filterPanel = new FlowLayoutPanel();
            AddTool("New", "New");
            this.deleteButton = AddTool("Delete", "Delete");
            AddTool("ExportToExcel", "Export to Excel");
            this.search.Name = "search";
            this.search.Width = 150;
            this.search.TextChanged += (s, e) => Controller.OnSearchChanged(search.Text, true);
            this.priceLists.Name = "priceLists";
            this.priceLists.DropDownStyle = ComboBoxStyle.DropDownList;
            this.priceLists.Width = 150;
            this.priceLists.SelectedIndexChanged += priceLists_SelectedIndexChanged;
            this.filterPanel.Dock = DockStyle.Top;
            this.filterPanel.AutoSize = true;
            this.filterPanel.Controls.Add(new Label { Text = "Search", AutoSize = true, Margin = new Padding(3, 7, 3, 0) });
            this.filterPanel.Controls.Add(this.search);
            this.filterPanel.Controls.Add(new Label { Text = "Price list", AutoSize = true, Margin = new Padding(12, 7, 3, 0) });
            this.filterPanel.Controls.Add(this.priceLists);
            this.Controls.Add(this.filterPanel);
            this.Controls.SetChildIndex(this.filterPanel, 1);
            dataSource.ResolveCustomFieldName += dataSource_ResolveCustomFieldName;
            dataSource.ResolveCustomFieldValue += dataSource_ResolveCustomFieldValue;
            dataSource.UpdateCustomFieldValue += dataSource_UpdateCustomFieldValue;
            dataSource.CreateDataObject += (s, e) => e.DataObject = Controller.CreateProduct();
            SetColumns(typeof(Product),
                new[] { "Code", "Description", "UnitCode" },
                new[] { Strings.ExportProductsCode, Strings.ExportProductsDescription, Strings.ExportProductsUnit });
            // The VAT group by name, the cost, and the price columns of the chosen list.
            dataSource.WinfraBand.Fields.AddRange(new[] { "custom#VatGroup", "UnitCost", "UnitCostIsGross", "custom#Price", "custom#PriceIsGross" });
            dataSource.Rebuild();
            grid.Columns["VatGroup"].HeaderText = Strings.ExportProductsVatGroup;
            grid.Columns["UnitCost"].HeaderText = Strings.ExportProductsUnitCost;
            grid.Columns["UnitCostIsGross"].HeaderText = Strings.ExportProductsUnitCostGross;
            grid.Columns["Price"].HeaderText = Strings.ExportProductsUnitPrice;
            grid.Columns["PriceIsGross"].HeaderText = Strings.ExportProductsUnitPriceGross;
            this.unitColumn = ChoiceColumn("UnitCode");
            this.vatGroupColumn = ChoiceColumn("VatGroup");
            grid.Columns["Description"].FillWeight = 300;
            grid.CurrentCellChanged += grid_CurrentCellChanged;
            grid.CellValuePushed += grid_CellValuePushed;
            grid.CellDoubleClick += (s, e) => { if (e.RowIndex >= 0) Controller.OnDoubleClick(); };
            grid.Enter += (s, e) => Controller.OnGridHasFocusChanged(true);
            grid.Leave += (s, e) => Controller.OnGridHasFocusChanged(false);
            this.Size = new System.Drawing.Size(800, 450);
        }
    }
}
