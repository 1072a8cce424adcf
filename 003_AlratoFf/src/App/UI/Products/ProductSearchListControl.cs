/*
 * Lists products from a query the controller supplies, with a search box above a read-only grid.
 * The Price column is not a product property: the data source asks the controller for each row's
 * price. Search text, a change of active product, double-clicks, Ctrl key combinations and grid
 * focus changes are all passed to the ProductSearchListController.
 */
using System;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Products;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Localization;
using Alrato.WinForms.Data;
using Alrato.WinForms.Editors;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Alrato.Ff.App.UI.Products
{
    /// <summary>
    /// A list of the company's products to pick from (the add-product list of the document editors):
    /// a search box over a read-only grid of code, description, unit and the price the controller's
    /// price context gives.
    /// </summary>
    public class ProductSearchListControl : ControlBase, IProductSearchListView
    {
        private TextBox search;
        private WinfraGrid grid;
        private WinfraDataSource dataSource;
        /// <summary>
        /// Holds the product last reported to the controller, so that moving between cells of one
        /// row does not report it again.
        /// </summary>
        private Product active;

        public ProductSearchListControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new ProductSearchListController(this);
        }

        public new ProductSearchListController Controller
        {
            get { return (ProductSearchListController) base.Controller; }
        }

        #endregion

        #region IProductSearchListView

        public Product SelectedProduct
        {
            get { return grid.SelectedObject as Product; }
            set { grid.SelectedObject = value; }
        }

        public void SetQueryString(string query)
        {
            // Doubling the braces keeps any braces in the query literal when the command is used
            // as a format string, which leaves the appended {0} as the only placeholder.
            dataSource.SelectCommand = query.Replace("{", "{{").Replace("}", "}}") + " {0}";
        }

        public void FocusSearch()
        {
            search.Focus();
            search.SelectAll();
        }

        public void SetCurrencyFormat(string formatString, string editMask, string editMaskDetailed)
        {
            grid.Columns["Price"].DefaultCellStyle.Format = formatString;
        }

        #endregion

        private void grid_CurrentCellChanged(object sender, EventArgs e)
        {
            var product = SelectedProduct;
            // CurrentCellChanged also fires for cell moves within a row; only a change of product,
            // including to or from no product, goes on to the controller.
            if (product == active)
                return;
            active = product;
            Controller.OnProductActivate(product);
        }

        /// <summary>
        /// This handler is attached to both the grid and the search box, so Ctrl combinations reach
        /// the controller from either one.
        /// </summary>
        private void grid_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control)
                Controller.CtrlPressed(e);
        }

        /// <summary>
        /// The Price field is declared as a custom field: it is a read-only decimal? whose value
        /// comes from Controller.GetPrice for each row's product. The grid columns only exist after
        /// Rebuild, so they are set up afterwards.
        /// </summary>
        private void InitializeComponent()
        {
            this.search = new TextBox();
            this.grid = new WinfraGrid();
            this.dataSource = new WinfraDataSource();
            this.SuspendLayout();
            this.search.Name = "search";
            this.search.Dock = DockStyle.Top;
            this.search.TextChanged += (s, e) => Controller.OnSearchChanged(search.Text, true);
            this.search.KeyDown += grid_KeyDown;
            this.dataSource.WinfraBand.ObjectType = typeof(Product);
            this.dataSource.WinfraBand.Fields.AddRange(new[] { "ID", "Code", "Description", "UnitCode", "custom#Price" });
            this.dataSource.ResolveCustomFieldName += (s, e) => { e.PropertyType = typeof(decimal?); e.ReadOnly = true; };
            this.dataSource.ResolveCustomFieldValue += (s, e) => e.Value = Controller.GetPrice((Product) e.Object);
            this.dataSource.Rebuild();
            this.grid.Name = "grid";
            this.grid.Dock = DockStyle.Fill;
            this.grid.DisplayLayout.Override.AllowAddNew = AllowAddNew.No;
            this.grid.DisplayLayout.Override.AllowUpdate = DefaultableBoolean.False;
            this.grid.DisplayLayout.Override.AllowDelete = DefaultableBoolean.False;
            this.grid.AllowCopyPaste = false;
            this.grid.RowHeadersVisible = false;
            this.grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.grid.DataSource = this.dataSource;
            this.grid.Columns["ID"].Visible = false;
            this.grid.Columns["Code"].HeaderText = Strings.ExportProductsCode;
            this.grid.Columns["Description"].HeaderText = Strings.ExportProductsDescription;
            this.grid.Columns["Description"].FillWeight = 300;
            this.grid.Columns["UnitCode"].HeaderText = Strings.ExportProductsUnit;
            this.grid.Columns["Price"].HeaderText = Strings.ExportProductsUnitPrice;
            this.grid.CurrentCellChanged += grid_CurrentCellChanged;
            this.grid.CellDoubleClick += (s, e) => { if (e.RowIndex >= 0) Controller.OnDoubleClick(); };
            this.grid.Enter += (s, e) => Controller.OnGridHasFocusChanged(true);
            this.grid.Leave += (s, e) => Controller.OnGridHasFocusChanged(false);
            this.grid.KeyDown += grid_KeyDown;
            this.Controls.Add(this.grid);
            this.Controls.Add(this.search);
            this.Size = new System.Drawing.Size(500, 300);
            this.ResumeLayout(false);
        }
    }
}
