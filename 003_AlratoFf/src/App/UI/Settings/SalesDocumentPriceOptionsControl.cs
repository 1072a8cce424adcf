/*
 * Edits the price list, discount percent and rounding mode held under SalesDocumentOptions of a
 * company profile or a customer, through three editors bound by property path. LoadCompanyProfile
 * fills the two choice lists, and SetDataBinding picks the object the bindings edit.
 */
using System;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Settings;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Localization;
using Alrato.WinForms.Editors;
using Infragistics.Win.UltraWinEditors;

namespace Alrato.Ff.App.UI.Settings
{
    /// <summary>
    /// Price options of sales documents (price list, discount, rounding), edited on the company
    /// profile or on one customer (the controller's Customer).
    /// </summary>
    public class SalesDocumentPriceOptionsControl : BoundControlBase, ISalesDocumentPriceOptionsView
    {
        private TableLayoutPanel table;
        private WinfraComboEditor priceList;
        private WinfraNumericEditor discount;
        private WinfraComboEditor roundingMode;

        public SalesDocumentPriceOptionsControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new SalesDocumentPriceOptionsController(this);
        }

        public new SalesDocumentPriceOptionsController Controller
        {
            get { return (SalesDocumentPriceOptionsController) base.Controller; }
        }

        #endregion

        #region ISalesDocumentPriceOptionsView

        /// <summary>
        /// Both overloads hand their object to SetEditingObject; because the binding paths start at
        /// SalesDocumentOptions, a company profile and a customer are edited the same way.
        /// </summary>
        public void SetDataBinding(CompanyProfile companyProfile)
        {
            SetEditingObject(companyProfile);
        }

        public void SetDataBinding(Customer customer)
        {
            SetEditingObject(customer);
        }

        public void LoadCompanyProfile(CompanyProfile companyProfile)
        {
            LoadChoices(priceList, () => companyProfile.PriceLists, true);
            // Each rounding mode is labelled by the resource keyed "RoundingMode" plus the member
            // name with no separator, falling back to the bare member name when the resource is
            // missing; names[i] labels modes.GetValue(i) because both arrays share indexes.
            Array modes = Enum.GetValues(typeof(RoundingMode));
            var names = new string[modes.Length];
            for (int i = 0; i < modes.Length; i++)
                names[i] = Strings.ResourceManager.GetString("RoundingMode" + modes.GetValue(i)) ?? modes.GetValue(i).ToString();
            LoadChoices(roundingMode, modes, names, true);
        }

        #endregion

        private void InitializeComponent()
        {
            this.table = new TableLayoutPanel();
            this.priceList = new WinfraComboEditor();
            this.discount = new WinfraNumericEditor();
            this.roundingMode = new WinfraComboEditor();
            this.SuspendLayout();
            this.table.Dock = DockStyle.Top;
            this.table.AutoSize = true;
            this.table.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.table.ColumnCount = 2;
            this.table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            this.table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.table.Padding = new Padding(6);
            this.priceList.Name = "priceList";
            this.discount.Name = "discount";
            this.discount.NumericType = NumericType.Decimal;
            this.discount.Nullable = true;
            this.roundingMode.Name = "roundingMode";
            this.table.Controls.Add(new Label { Text = "Price list", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 0);
            this.table.Controls.Add(this.priceList, 1, 0);
            this.table.Controls.Add(new Label { Text = "Discount %", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 1);
            this.table.Controls.Add(this.discount, 1, 1);
            this.table.Controls.Add(new Label { Text = "Rounding", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 2);
            this.table.Controls.Add(this.roundingMode, 1, 2);
            this.priceList.Dock = this.discount.Dock = this.roundingMode.Dock = DockStyle.Fill;
            Bind(priceList, "SalesDocumentOptions.PriceList");
            Bind(discount, "SalesDocumentOptions.DiscountPercent");
            Bind(roundingMode, "SalesDocumentOptions.RoundingMode");
            this.AutoScroll = true;
            this.Controls.Add(this.table);
            this.Size = new System.Drawing.Size(400, 110);
            this.ResumeLayout(false);
        }
    }
}
