/*
 * Shows a payment's invoice entries in a grid where only the cash-discount percentage and amount
 * can be edited, plus a label for the remaining correction and a check box for booking it. The
 * RegisterPaymentAssignDifferenceController fills the grid through LoadInvoices and the label
 * through SetCorrectionAmount, and it reads and sets CreateCorrectionEntry. After each cell edit
 * the controller is called and the grid is repainted from the bound entries. OK and Cancel go
 * straight to the controller.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Journal;
using Alrato.Ff.Core.Services;
using Alrato.Ff.Localization;

namespace Alrato.Ff.App.UI.Journal
{
    /// <summary>
    /// The window a payment that differs from its entries' sum opens: the invoices with the cash
    /// discount given on each (as a percentage or an amount), the difference that is left, and
    /// whether it is booked as a correction; OK registers the payment so.
    /// </summary>
    public class RegisterPaymentAssignDifferenceControl : ControlBase, IRegisterPaymentAssignDifferenceView
    {
        private DataGridView invoices;
        private Label correctionAmount;
        private CheckBox createCorrectionEntry;
        private FlowLayoutPanel buttons;
        private Button ok;
        private Button cancel;

        public RegisterPaymentAssignDifferenceControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new RegisterPaymentAssignDifferenceController(this);
        }

        public new RegisterPaymentAssignDifferenceController Controller
        {
            get { return (RegisterPaymentAssignDifferenceController) base.Controller; }
        }

        #endregion

        #region IRegisterPaymentAssignDifferenceView

        public bool CreateCorrectionEntry
        {
            get { return createCorrectionEntry.Checked; }
            set { createCorrectionEntry.Checked = value; }
        }

        public void LoadInvoices(List<DiscountSpecifiedAccountEntry> invoiceEntries)
        {
            // Clearing the source first makes the grid rebind, even when the same list instance is
            // passed again, so its rows are rebuilt from the entries.
            invoices.DataSource = null;
            invoices.DataSource = invoiceEntries;
        }

        public void SetCorrectionAmount(decimal correctionAmount)
        {
            // Formats the amount with two decimals in the current culture, after the localized
            // caption; for example, 12.5 is shown as the caption followed by ": 12.50".
            this.correctionAmount.Text = string.Format("{0}: {1:N2}", Strings.Correction, correctionAmount);
        }

        #endregion

        /// <summary>
        /// Builds a column bound by property name, because columns are not generated automatically.
        /// The name is also the column key.
        /// </summary>
        private static DataGridViewTextBoxColumn Column(string property, string caption, bool readOnly)
        {
            var column = new DataGridViewTextBoxColumn();
            column.Name = property;
            column.DataPropertyName = property;
            column.HeaderText = caption;
            column.ReadOnly = readOnly;
            // Every column except the document name holds an amount, so it gets two decimals and
            // right alignment.
            if (property != "Name")
            {
                column.DefaultCellStyle.Format = "N2";
                column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            }
            return column;
        }

        /// <summary>
        /// Runs once an edited value has been committed to the bound entry. Invalidate then redraws
        /// every cell, so values the controller changed in other entries or columns also show.
        /// </summary>
        private void invoices_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            Controller.OnInvoiceChanged();
            invoices.Invalidate();
        }

        private void InitializeComponent()
        {
            this.invoices = new DataGridView();
            this.correctionAmount = new Label();
            this.createCorrectionEntry = new CheckBox();
            this.buttons = new FlowLayoutPanel();
            this.ok = new Button();
            this.cancel = new Button();
            this.SuspendLayout();
            this.invoices.Name = "invoices";
            this.invoices.Dock = DockStyle.Fill;
            this.invoices.AutoGenerateColumns = false;
            this.invoices.AllowUserToAddRows = false;
            this.invoices.AllowUserToDeleteRows = false;
            this.invoices.RowHeadersVisible = false;
            this.invoices.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.invoices.Columns.Add(Column("Name", Strings.ExportJournalDocumentNumber, true));
            this.invoices.Columns.Add(Column("Amount", Strings.ExportJournalGrossTotal, true));
            this.invoices.Columns.Add(Column("DiscountPercent", Strings.CashDiscount + " %", false));
            this.invoices.Columns.Add(Column("DiscountAmount", Strings.CashDiscount, false));
            this.invoices.Columns.Add(Column("NetAmount", Strings.Payment, true));
            this.invoices.CellEndEdit += invoices_CellEndEdit;
            this.invoices.DataError += (s, e) => e.ThrowException = false;
            this.correctionAmount.Name = "correctionAmount";
            this.correctionAmount.Dock = DockStyle.Bottom;
            this.correctionAmount.Height = 24;
            this.createCorrectionEntry.Name = "createCorrectionEntry";
            this.createCorrectionEntry.Text = "Book the difference as a correction and close the entries";
            this.createCorrectionEntry.Dock = DockStyle.Bottom;
            this.ok.Name = "ok";
            this.ok.Text = "OK";
            this.ok.Click += (s, e) => Controller.OnOk();
            this.cancel.Name = "cancel";
            this.cancel.Text = "Cancel";
            this.cancel.Click += (s, e) => Controller.OnCancel();
            this.buttons.Name = "buttons";
            this.buttons.Dock = DockStyle.Bottom;
            this.buttons.AutoSize = true;
            this.buttons.FlowDirection = FlowDirection.RightToLeft;
            this.buttons.Controls.Add(this.cancel);
            this.buttons.Controls.Add(this.ok);
            this.Controls.Add(this.invoices);
            this.Controls.Add(this.correctionAmount);
            this.Controls.Add(this.createCorrectionEntry);
            this.Controls.Add(this.buttons);
            this.Name = "RegisterPaymentAssignDifferenceControl";
            this.Size = new Size(600, 320);
            this.ResumeLayout(false);
        }
    }
}
