/*
 * Shows the price lists and the units side by side under a PricesController, each framed in a
 * captioned group box, in a one-row table split 55 to 45 percent.
 */
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Settings;
using Alrato.Ff.App.UI.Shared;

namespace Alrato.Ff.App.UI.Settings
{
    /// <summary>
    /// The prices page: the price lists beside the units.
    /// </summary>
    public class PricesControl : ControlBase, IPricesView
    {
        private TableLayoutPanel table;
        private PriceListListControl priceListListControl1;
        private UnitListControl unitListControl1;

        public PricesControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new PricesController(this);
        }

        public new PricesController Controller
        {
            get { return (PricesController) base.Controller; }
        }

        #endregion

        /// <summary>
        /// Wraps a list control in a filling group box and puts it in the given column of the
        /// table's single row; it reads the table field, so it works only after InitializeComponent
        /// has created the table.
        /// </summary>
        private void AddGroup(string caption, Control view, int column)
        {
            var box = new GroupBox { Text = caption, Dock = DockStyle.Fill };
            view.Dock = DockStyle.Fill;
            box.Controls.Add(view);
            table.Controls.Add(box, column, 0);
        }

        private void InitializeComponent()
        {
            this.table = new TableLayoutPanel();
            this.priceListListControl1 = new PriceListListControl();
            this.unitListControl1 = new UnitListControl();
            this.SuspendLayout();
            this.table.Dock = DockStyle.Fill;
            this.table.ColumnCount = 2;
            this.table.RowCount = 1;
            this.table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 55F));
            this.table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 45F));
            this.table.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.priceListListControl1.Name = "priceLists";
            this.unitListControl1.Name = "units";
            AddGroup("Price lists", priceListListControl1, 0);
            AddGroup("Units", unitListControl1, 1);
            this.Controls.Add(this.table);
            this.Size = new System.Drawing.Size(700, 360);
            this.ResumeLayout(false);
        }
    }
}
