/*
 * Builds its editors in code, binds each to a property of the payment terms by name, and hands the
 * chosen terms to SetEditingObject. The shared functions box is attached to both text editors, so
 * a function registered once can be inserted into either.
 */
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Settings;
using Alrato.Ff.Core.Entities;
using Alrato.WinForms.Editors;
using Infragistics.Win.UltraWinEditors;

namespace Alrato.Ff.App.UI.Settings
{
    /// <summary>
    /// Editor of one set of payment terms: name, days of credit, cash discount and the texts printed
    /// on documents, into which the payment terms functions can be inserted.
    /// </summary>
    public class EditPaymentTermsControl : BoundControlBase, IEditPaymentTermsView
    {
        private TableLayoutPanel table;
        private WinfraTextEditor name;
        private WinfraNumericEditor daysCredit;
        private WinfraNumericEditor cashDiscountDays;
        private WinfraNumericEditor cashDiscount;
        private WinfraTextEditor text;
        private WinfraTextEditor deliveryTerms;
        private TemplateFunctionsBox functions;

        public EditPaymentTermsControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new EditPaymentTermsController(this);
        }

        public new EditPaymentTermsController Controller
        {
            get { return (EditPaymentTermsController) base.Controller; }
        }

        #endregion

        #region IEditPaymentTermsView

        public void SetDataBinding(PaymentTerms paymentTerms)
        {
            SetEditingObject(paymentTerms);
        }

        /// <summary>
        /// One registration serves both attached editors, the payment terms text and the delivery
        /// terms text.
        /// </summary>
        public void RegisterTemplateFunction(string functionName, string caption)
        {
            functions.Register(functionName, caption);
        }

        #endregion

        /// <summary>
        /// Each call appends one row at the current RowCount, so the order of the calls is the
        /// order on screen, e.g. Name lands in row 0 and Function in row 6.
        /// </summary>
        private void AddRow(string caption, Control editor)
        {
            int row = table.RowCount++;
            table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            table.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left }, 0, row);
            editor.Dock = DockStyle.Fill;
            table.Controls.Add(editor, 1, row);
        }

        /// <summary>
        /// The two day counts are integers with a minimum of 0, while the discount percent is a
        /// decimal with no bounds set here.
        /// </summary>
        private void InitializeComponent()
        {
            this.table = new TableLayoutPanel();
            this.name = new WinfraTextEditor();
            this.daysCredit = new WinfraNumericEditor();
            this.cashDiscountDays = new WinfraNumericEditor();
            this.cashDiscount = new WinfraNumericEditor();
            this.text = new WinfraTextEditor();
            this.deliveryTerms = new WinfraTextEditor();
            this.functions = new TemplateFunctionsBox();
            this.SuspendLayout();
            this.table.Dock = DockStyle.Top;
            this.table.AutoSize = true;
            this.table.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.table.ColumnCount = 2;
            this.table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            this.table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.table.Padding = new Padding(6);
            this.name.Name = "name";
            this.daysCredit.Name = "daysCredit";
            this.daysCredit.NumericType = NumericType.Integer;
            this.daysCredit.Minimum = 0;
            this.cashDiscountDays.Name = "cashDiscountDays";
            this.cashDiscountDays.NumericType = NumericType.Integer;
            this.cashDiscountDays.Minimum = 0;
            this.cashDiscount.Name = "cashDiscount";
            this.cashDiscount.NumericType = NumericType.Decimal;
            this.text.Name = "text";
            this.text.Multiline = true;
            this.text.Height = 60;
            this.deliveryTerms.Name = "deliveryTerms";
            this.deliveryTerms.Multiline = true;
            this.deliveryTerms.Height = 60;
            AddRow("Name", name);
            AddRow("Days of credit", daysCredit);
            AddRow("Cash discount days", cashDiscountDays);
            AddRow("Cash discount %", cashDiscount);
            AddRow("Payment terms text", text);
            AddRow("Delivery terms text", deliveryTerms);
            AddRow("Function", functions);
            this.functions.Attach(text);
            this.functions.Attach(deliveryTerms);
            Bind(name, "Name");
            Bind(daysCredit, "DaysCredit");
            Bind(cashDiscountDays, "CashDiscountDays");
            Bind(cashDiscount, "CashDiscountPercent");
            Bind(text, "Text");
            Bind(deliveryTerms, "DeliveryTerms");
            this.AutoScroll = true;
            this.Controls.Add(this.table);
            this.Size = new System.Drawing.Size(460, 330);
            this.ResumeLayout(false);
            // Nothing to edit until terms are chosen in the list.
            SetEditingObject(null);
        }
    }
}
