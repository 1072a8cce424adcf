/*
 * This panel holds the calculation of the chosen sales line. It has a per-unit block of quantity,
 * unit cost, unit markup and unit price, and a block for the whole line with a second quantity,
 * cost, markup percent, markup and price. The controller writes figures through the nullable
 * properties of the view. Every field, when changed, calls its own handler on the controller,
 * which works out the dependent figures and writes them back through the same properties.
 * SetEnabled switches off the whole table, for example when no line is chosen.
 */
using System;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Documents;

namespace Alrato.Ff.App.UI.Documents
{
    /// <summary>
    /// Cost, markup and price of the chosen line, per unit and for the line's quantity; a figure the
    /// user changes goes to the controller, which works out the line's price or cost from it.
    /// </summary>
    public class SalesItemCalculationControl : ControlBase, ISalesItemCalculationView
    {
        /// <summary>
        /// Group box whose title is the Caption property.
        /// </summary>
        private GroupBox group;
        private TableLayoutPanel table;
        private AmountEditor quantity;
        private AmountEditor unitCost;
        private AmountEditor unitMarkupAmount;
        private AmountEditor unitSalesPrice;
        /// <summary>
        /// Second quantity field, shown in the whole-line block; it raises OnQuantity2Changed
        /// rather than OnQuantityChanged.
        /// </summary>
        private AmountEditor quantity2;
        private AmountEditor cost;
        private AmountEditor markupPercent;
        private AmountEditor markupAmount;
        private AmountEditor salesPrice;

        public SalesItemCalculationControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new SalesItemCalculationController(this);
        }

        public new SalesItemCalculationController Controller
        {
            get { return (SalesItemCalculationController) base.Controller; }
        }

        #endregion

        #region ISalesItemCalculationView

        /// <summary>
        /// Each property passes straight through to its editor's Amount, so null means an empty
        /// field.
        /// </summary>
        public decimal? Cost
        {
            get { return cost.Amount; }
            set { cost.Amount = value; }
        }

        public decimal? MarkupPercent
        {
            get { return markupPercent.Amount; }
            set { markupPercent.Amount = value; }
        }

        public decimal? MarkupAmount
        {
            get { return markupAmount.Amount; }
            set { markupAmount.Amount = value; }
        }

        public decimal? SalesPrice
        {
            get { return salesPrice.Amount; }
            set { salesPrice.Amount = value; }
        }

        /// <summary>
        /// The group box title gives the panel its caption, for example to name the current line.
        /// </summary>
        public string Caption
        {
            get { return group.Text; }
            set { group.Text = value; }
        }

        public decimal? UnitSalesPrice
        {
            get { return unitSalesPrice.Amount; }
            set { unitSalesPrice.Amount = value; }
        }

        public decimal? UnitCost
        {
            get { return unitCost.Amount; }
            set { unitCost.Amount = value; }
        }

        public decimal? UnitMarkupAmount
        {
            get { return unitMarkupAmount.Amount; }
            set { unitMarkupAmount.Amount = value; }
        }

        public decimal? Quantity
        {
            get { return quantity.Amount; }
            set { quantity.Amount = value; }
        }

        public decimal? Quantity2
        {
            get { return quantity2.Amount; }
            set { quantity2.Amount = value; }
        }

        public void SetEnabled(bool enabled)
        {
            // Disabling the table turns off every editor together, but the group box and its
            // caption stay as they are.
            table.Enabled = enabled;
        }

        public void SetCurrencyFormat(string formatString, string editMask, string editMaskDetailed)
        {
            // Whole-line amounts use the currency display format. Unit amounts use the detailed
            // mask, which can show more precision per unit, and the quantities and markup percent
            // are not formatted here.
            foreach (AmountEditor editor in new[] { cost, markupAmount, salesPrice })
                editor.SetFormat(formatString);
            foreach (AmountEditor editor in new[] { unitCost, unitMarkupAmount, unitSalesPrice })
                editor.SetFormat(editMaskDetailed);
        }

        #endregion

        /// <summary>
        /// Every field gets its change handler here, so each figure reaches the controller the same
        /// way. Unlike the summary panel, these fields stay editable.
        /// </summary>
        private AmountEditor AddAmount(string name, string caption, EventHandler changed)
        {
            var editor = new AmountEditor(name);
            editor.AmountChanged += changed;
            AddField(table, caption, editor);
            return editor;
        }

        /// <summary>
        /// Fields are added in the order they appear, unit block first and whole-line block second.
        /// Both quantity fields carry the caption "Quantity". Each handler names a controller
        /// method, so an edit to one figure lets the controller recompute the others.
        /// </summary>
        private void InitializeComponent()
        {
            this.group = new GroupBox();
            this.table = CreateFieldTable();
            this.quantity = AddAmount("quantity", "Quantity", (s, e) => Controller.OnQuantityChanged());
            this.unitCost = AddAmount("unitCost", "Unit cost", (s, e) => Controller.OnUnitCostChanged());
            this.unitMarkupAmount = AddAmount("unitMarkupAmount", "Unit markup", (s, e) => Controller.OnUnitMarkupAmountChanged());
            this.unitSalesPrice = AddAmount("unitSalesPrice", "Unit price", (s, e) => Controller.OnUnitSalesPriceChanged());
            this.quantity2 = AddAmount("quantity2", "Quantity", (s, e) => Controller.OnQuantity2Changed());
            this.cost = AddAmount("cost", "Cost", (s, e) => Controller.OnCostChanged());
            this.markupPercent = AddAmount("markupPercent", "Markup %", (s, e) => Controller.OnMarkupPercentChanged());
            this.markupAmount = AddAmount("markupAmount", "Markup", (s, e) => Controller.OnMarkupAmountChanged());
            this.salesPrice = AddAmount("salesPrice", "Sales price", (s, e) => Controller.OnSalesPriceChanged());
            this.group.Name = "group";
            this.group.Dock = DockStyle.Fill;
            this.group.Controls.Add(this.table);
            this.Controls.Add(this.group);
            this.Size = new System.Drawing.Size(260, 260);
        }
    }
}
