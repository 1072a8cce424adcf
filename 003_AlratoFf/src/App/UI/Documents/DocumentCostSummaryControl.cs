/*
 * Read-only summary of a document's cost, markup percent, markup amount and sales price in a
 * titled group box. The DocumentCostSummaryController writes the figures and the caption through
 * the IDocumentCostSummaryView properties and sets the currency format through SetCurrencyFormat.
 * A null amount is passed straight to the editor.
 */
using System;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Documents;

namespace Alrato.Ff.App.UI.Documents
{
    /// <summary>
    /// Cost, markup and sales price of the whole document (the lines that have a cost), under a
    /// caption that says how many lines are counted.
    /// </summary>
    public class DocumentCostSummaryControl : ControlBase, IDocumentCostSummaryView
    {
        private GroupBox group;
        private TableLayoutPanel table;
        private AmountEditor cost;
        private AmountEditor markupPercent;
        private AmountEditor markupAmount;
        private AmountEditor salesPrice;

        public DocumentCostSummaryControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new DocumentCostSummaryController(this);
        }

        public new DocumentCostSummaryController Controller
        {
            get { return (DocumentCostSummaryController) base.Controller; }
        }

        #endregion

        #region IDocumentCostSummaryView

        public string Caption
        {
            get { return group.Text; }
            set { group.Text = value; }
        }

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
        /// Only the three money fields take the currency format; the markup percent keeps its own.
        /// </summary>
        public void SetCurrencyFormat(string formatString, string editMask)
        {
            cost.SetFormat(formatString);
            markupAmount.SetFormat(formatString);
            salesPrice.SetFormat(formatString);
        }

        #endregion

        /// <summary>
        /// Read-only and out of the tab order, because these figures are only written by the
        /// controller through the properties above.
        /// </summary>
        private AmountEditor AddAmount(string name, string caption)
        {
            var editor = new AmountEditor(name);
            editor.ReadOnly = true;
            editor.TabStop = false;
            AddField(table, caption, editor);
            return editor;
        }

        /// <summary>
        /// The editors are added to the table in display order from top to bottom, and then the
        /// table is placed inside the group box.
        /// </summary>
        private void InitializeComponent()
        {
            this.group = new GroupBox();
            this.table = CreateFieldTable();
            this.cost = AddAmount("cost", "Cost");
            this.markupPercent = AddAmount("markupPercent", "Markup %");
            this.markupAmount = AddAmount("markupAmount", "Markup");
            this.salesPrice = AddAmount("salesPrice", "Sales price");
            this.group.Name = "group";
            this.group.Text = "Cost summary";
            this.group.Dock = DockStyle.Fill;
            this.group.Controls.Add(this.table);
            this.Controls.Add(this.group);
            this.Size = new System.Drawing.Size(260, 150);
        }
    }
}
