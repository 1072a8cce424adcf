/*
 * This panel shows the totals of a sales document, as a column of read-only amount fields with the
 * document discount as the only editable one. The controller picks ShowNet, ShowGross or ShowNoVat
 * to suit the VAT mode. All three go through one private Show, which hides the net and VAT rows
 * when a mode has no such figure. A discount the user types is passed back to the controller as a
 * number, and SetLocked turns that one field off.
 */
using System;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Documents;

namespace Alrato.Ff.App.UI.Documents
{
    /// <summary>
    /// The totals of a sales document: the total before discount, the document discount (edited
    /// here), the net, VAT and gross totals as the document's VAT mode shows them.
    /// </summary>
    public class SalesDocumentSummaryControl : ControlBase, ISalesDocumentSummaryView
    {
        /// <summary>
        /// Field table that holds the label-and-editor rows in the order they are added.
        /// </summary>
        private TableLayoutPanel table;
        /// <summary>
        /// The labels of the rows that can be hidden are kept, so Show can hide each label together
        /// with its editor.
        /// </summary>
        private Label beforeDiscountLabel;
        private AmountEditor beforeDiscount;
        private AmountEditor discount;
        private Label netTotalLabel;
        private AmountEditor netTotal;
        private Label vatTotalLabel;
        private AmountEditor vatTotal;
        private AmountEditor grossTotal;

        public SalesDocumentSummaryControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new SalesDocumentSummaryController(this);
        }

        public new SalesDocumentSummaryController Controller
        {
            get { return (SalesDocumentSummaryController) base.Controller; }
        }

        #endregion

        #region ISalesDocumentSummaryView

        public void ShowNet(decimal netTotalBeforeDiscount, decimal discount, decimal netTotal, decimal vatTotal, decimal grossTotal)
        {
            // Net mode shows all five rows.
            Show(netTotalBeforeDiscount, discount, netTotal, vatTotal, grossTotal);
        }

        public void ShowGross(decimal grossTotalBeforeDiscount, decimal discount, decimal grossTotal, decimal vatTotal)
        {
            // Gross mode has no separate net figure, so null is passed and the net row is hidden;
            // the gross total goes into the last row.
            Show(grossTotalBeforeDiscount, discount, null, vatTotal, grossTotal);
        }

        public void ShowNoVat(decimal totalBeforeDiscount, decimal discount, decimal total)
        {
            // With no VAT, both net and VAT are null, so those rows are hidden and only
            // before-discount, discount and total remain.
            Show(totalBeforeDiscount, discount, null, null, total);
        }

        public void SetLocked(bool locked)
        {
            // Only the discount can be edited, because AddAmount makes every other field
            // read-only.
            discount.ReadOnly = locked;
            discount.Enabled = !locked;
        }

        public void SetCurrencyFormat(string formatString, string editMask)
        {
            // Every amount gets the same display format; the editMask parameter is not used here.
            foreach (AmountEditor editor in new[] { beforeDiscount, discount, netTotal, vatTotal, grossTotal })
                editor.SetFormat(formatString);
        }

        #endregion

        /// <summary>
        /// A total given as null is not part of the VAT mode, and its row is hidden.
        /// </summary>
        private void Show(decimal totalBeforeDiscount, decimal discountAmount, decimal? net, decimal? vat, decimal total)
        {
            // Values are set before the visibility is changed, so a hidden row still holds its
            // value. The rows are not hidden with the VAT mode itself but inferred from which
            // totals are null: ShowGross(110, 10, 100, 16) leaves net null and VAT 16, which hides
            // the net row and keeps the VAT row.
            beforeDiscount.Amount = totalBeforeDiscount;
            discount.Amount = discountAmount;
            netTotal.Amount = net;
            vatTotal.Amount = vat;
            grossTotal.Amount = total;
            netTotal.Visible = netTotalLabel.Visible = net != null;
            vatTotal.Visible = vatTotalLabel.Visible = vat != null;
        }

        /// <summary>
        /// Every total starts read-only and out of the tab order, and the row's label comes back
        /// through the out parameter for callers that need to hide it.
        /// </summary>
        private AmountEditor AddAmount(string name, string caption, out Label label)
        {
            var editor = new AmountEditor(name);
            editor.ReadOnly = true;
            editor.TabStop = false;
            label = AddField(table, caption, editor);
            return editor;
        }

        /// <summary>
        /// The discount is the one field turned back into an editable tab stop. When the field is
        /// empty, its change is passed on as 0, so the controller always gets a number.
        /// </summary>
        private void InitializeComponent()
        {
            Label label;
            this.table = CreateFieldTable();
            this.beforeDiscount = AddAmount("totalBeforeDiscount", "Total before discount", out beforeDiscountLabel);
            this.discount = AddAmount("discount", "Discount", out label);
            this.discount.ReadOnly = false;
            this.discount.TabStop = true;
            this.discount.AmountChanged += (s, e) => Controller.OnDiscountChanged(discount.Amount ?? 0);
            this.netTotal = AddAmount("netTotal", "Net total", out netTotalLabel);
            this.vatTotal = AddAmount("vatTotal", "VAT", out vatTotalLabel);
            this.grossTotal = AddAmount("grossTotal", "Total", out label);
            this.Controls.Add(this.table);
            this.Size = new System.Drawing.Size(260, 150);
        }
    }
}
