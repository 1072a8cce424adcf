/*
 * Adds a payment-terms row to the rows that DocumentOptionsBaseControl lays out, and binds its
 * combo to PaymentTerms. The row's button passes the change to InvoiceOptionsController.
 */
using System.Windows.Forms;
using Alrato.Data.Entities;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Settings;
using Alrato.Ff.Core.Entities;
using Alrato.WinForms.Editors;

namespace Alrato.Ff.App.UI.Settings
{
    /// <summary>
    /// Default options of invoices: the shared document options and the default payment terms.
    /// </summary>
    public class InvoiceOptionsControl : DocumentOptionsBaseControl, IInvoiceOptionsView
    {
        private WinfraComboEditor paymentTerms;
        private Button changePaymentTerms;

        public InvoiceOptionsControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new InvoiceOptionsController(this);
        }

        public new InvoiceOptionsController Controller
        {
            get { return (InvoiceOptionsController) base.Controller; }
        }

        #endregion

        public void LoadPaymentTerms(DataObjectCollection<PaymentTerms> paymentTerms)
        {
            // LoadChoices receives the collection wrapped in a lambda rather than the collection
            // itself.
            LoadChoices(this.paymentTerms, () => paymentTerms, true);
        }

        /// <summary>
        /// The button's click goes directly to the controller. The row and its binding are built
        /// with the base class helpers AddRow and Bind.
        /// </summary>
        private void InitializeComponent()
        {
            this.paymentTerms = new WinfraComboEditor();
            this.changePaymentTerms = new Button();
            this.paymentTerms.Name = "paymentTerms";
            this.changePaymentTerms.Text = "Payment terms...";
            this.changePaymentTerms.AutoSize = true;
            this.changePaymentTerms.Click += (s, e) => Controller.ChangePaymentTerms();
            AddRow("Payment terms", paymentTerms, changePaymentTerms);
            Bind(paymentTerms, "PaymentTerms");
        }
    }
}
