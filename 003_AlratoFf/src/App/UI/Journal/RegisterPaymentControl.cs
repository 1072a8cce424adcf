/*
 * Lays out the payment form and passes its values to the RegisterPaymentController. The form has a
 * customer chooser, the amount and the date at the top, the customer's entries filling the middle,
 * and OK and Cancel at the bottom. Each change to the amount editor is reported through
 * OnAmountChanged. The controller reads and writes Amount and Date, and it drives the chooser and
 * the entries list through their own controllers, which the view exposes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Journal;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.App.UI.Documents;
using Alrato.Ff.App.UI.Shared;
using Alrato.Ff.Localization;

namespace Alrato.Ff.App.UI.Journal
{
    /// <summary>
    /// The payment window: the customer who pays, the amount and date, and the customer's open
    /// entries the payment settles (the amount follows the entries chosen, and entries that make up
    /// an amount typed are chosen); OK registers it.
    /// </summary>
    public class RegisterPaymentControl : ControlBase, IRegisterPaymentView
    {
        private TableLayoutPanel fields;
        private CustomerChooserControl customerChooser;
        private AmountEditor amount;
        private DateTimePicker date;
        private AccountEntriesControl accountEntries;
        private FlowLayoutPanel buttons;
        private Button ok;
        private Button cancel;

        public RegisterPaymentControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new RegisterPaymentController(this);
        }

        public new RegisterPaymentController Controller
        {
            get { return (RegisterPaymentController) base.Controller; }
        }

        #endregion

        #region IRegisterPaymentView

        /// <summary>
        /// Hands out the child control's controller, so the payment controller works with the
        /// chooser directly instead of through this view.
        /// </summary>
        public CustomerChooserController CustomerChooser
        {
            get { return customerChooser.Controller; }
        }

        public AccountEntriesController AccountEntries
        {
            get { return accountEntries.Controller; }
        }

        public decimal Amount
        {
            // An empty amount editor reads as zero, so callers never see null.
            get { return amount.Amount ?? 0m; }
            set { amount.Amount = value; }
        }

        public DateTime Date
        {
            // Only the calendar date is returned; the time of day is dropped.
            get { return date.Value.Date; }
            set { date.Value = value; }
        }

        public void SetCurrencyFormat(string formatString, string editMask)
        {
            amount.SetFormat(formatString);
        }

        #endregion

        /// <summary>
        /// Docking follows the reverse order of the Controls collection. The buttons, added last,
        /// are docked first, then the field table, and the entries list, added first with Fill,
        /// takes the space that is left.
        /// </summary>
        private void InitializeComponent()
        {
            this.fields = CreateFieldTable();
            this.customerChooser = new CustomerChooserControl();
            this.amount = new AmountEditor("amount");
            this.date = new DateTimePicker();
            this.accountEntries = new AccountEntriesControl();
            this.buttons = new FlowLayoutPanel();
            this.ok = new Button();
            this.cancel = new Button();
            this.SuspendLayout();
            this.customerChooser.Name = "customerChooser";
            this.customerChooser.Height = 110;
            this.amount.AmountChanged += (s, e) => Controller.OnAmountChanged();
            this.date.Name = "date";
            this.date.Format = DateTimePickerFormat.Short;
            AddField(this.fields, Strings.ExportJournalCustomerName, this.customerChooser);
            AddField(this.fields, Strings.Payment, this.amount);
            AddField(this.fields, Strings.ExportJournalDate, this.date);
            this.accountEntries.Name = "accountEntries";
            this.accountEntries.Dock = DockStyle.Fill;
            this.accountEntries.ShowTools = false;
            this.accountEntries.ShowCustomerFilter = false;
            this.ok.Name = "ok";
            this.ok.Text = "OK";
            this.ok.Click += (s, e) => Controller.OnOkClick();
            this.cancel.Name = "cancel";
            this.cancel.Text = "Cancel";
            this.cancel.Click += (s, e) => Controller.OnCancel();
            this.buttons.Name = "buttons";
            this.buttons.Dock = DockStyle.Bottom;
            this.buttons.AutoSize = true;
            this.buttons.FlowDirection = FlowDirection.RightToLeft;
            this.buttons.Controls.Add(this.cancel);
            this.buttons.Controls.Add(this.ok);
            this.Controls.Add(this.accountEntries);
            this.Controls.Add(this.fields);
            this.Controls.Add(this.buttons);
            this.Name = "RegisterPaymentControl";
            this.Size = new Size(820, 560);
            this.ResumeLayout(false);
        }
    }
}
