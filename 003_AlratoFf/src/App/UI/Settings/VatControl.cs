/*
 * Lays out the VAT settings page as a table of three columns and two rows. Zones, groups and codes
 * fill the top row, and the code references span all three columns of the bottom row. AddGroup
 * docks each child view inside a captioned GroupBox.
 */
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Settings;

namespace Alrato.Ff.App.UI.Settings
{
    /// <summary>
    /// The VAT page: zones, groups and codes side by side, the code references below them.
    /// </summary>
    public class VatControl : ControlBase, IVatView
    {
        private TableLayoutPanel table;
        private VatZonesControl vatZonesControl1;
        private VatGroupsControl vatGroupsControl1;
        private VatCodesControl vatCodesControl1;
        private VatCodeReferencesControl vatCodeReferencesControl1;

        public VatControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new VatController(this);
        }

        public new VatController Controller
        {
            get { return (VatController) base.Controller; }
        }

        #endregion

        /// <summary>
        /// The view and its box both fill their space, so each view resizes with its table cell. A
        /// columnSpan of 3 stretches the references box across the whole width.
        /// </summary>
        private void AddGroup(string caption, Control view, int column, int row, int columnSpan)
        {
            var box = new GroupBox { Text = caption, Dock = DockStyle.Fill };
            view.Dock = DockStyle.Fill;
            box.Controls.Add(view);
            table.Controls.Add(box, column, row);
            table.SetColumnSpan(box, columnSpan);
        }

        private void InitializeComponent()
        {
            this.table = new TableLayoutPanel();
            this.vatZonesControl1 = new VatZonesControl();
            this.vatGroupsControl1 = new VatGroupsControl();
            this.vatCodesControl1 = new VatCodesControl();
            this.vatCodeReferencesControl1 = new VatCodeReferencesControl();
            this.SuspendLayout();
            this.table.Dock = DockStyle.Fill;
            this.table.ColumnCount = 3;
            this.table.RowCount = 2;
            this.table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 30F));
            this.table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 30F));
            this.table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 40F));
            this.table.RowStyles.Add(new RowStyle(SizeType.Percent, 45F));
            this.table.RowStyles.Add(new RowStyle(SizeType.Percent, 55F));
            this.vatZonesControl1.Name = "vatZones";
            this.vatGroupsControl1.Name = "vatGroups";
            this.vatCodesControl1.Name = "vatCodes";
            this.vatCodeReferencesControl1.Name = "vatCodeReferences";
            AddGroup("VAT zones", vatZonesControl1, 0, 0, 1);
            AddGroup("VAT groups", vatGroupsControl1, 1, 0, 1);
            AddGroup("VAT codes", vatCodesControl1, 2, 0, 1);
            AddGroup("VAT code references", vatCodeReferencesControl1, 0, 1, 3);
            this.Controls.Add(this.table);
            this.Size = new System.Drawing.Size(760, 480);
            this.ResumeLayout(false);
        }
    }
}
