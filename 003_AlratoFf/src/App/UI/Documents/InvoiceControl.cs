/*
 * Invoice editor on top of the sales document editor: it adds three tools, a delivery address
 * chooser, a bound delivery date and a payment terms list. The terms list comes from the company
 * profile. The invoice's terms are found in that list by name, and a selection the user commits
 * goes to Controller.PaymentTermsSelected. While the code fills the list or sets its selection,
 * the loadingPaymentTerms counter is above zero and commits are not reported.
 */
using System;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Documents;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.App.UI.Shared;
using Alrato.Ff.Core.Entities;
using Alrato.WinForms.Editors;

namespace Alrato.Ff.App.UI.Documents
{
    /// <summary>
    /// The invoice editor: a sales document with a delivery address, delivery date and payment
    /// terms, and the tools that make a credit note, a delivery note or a continuing invoice of it.
    /// </summary>
    public class InvoiceControl : SalesDocumentControl, IInvoiceView
    {
        private AddressChooserControl deliveryAddressChooser;
        private WinfraDateTimeEditor deliveryDate;
        private ComboBox paymentTerms;
        /// <summary>
        /// Above zero while the list or its selection is set in code; the commit handler checks it.
        /// </summary>
        private int loadingPaymentTerms;

        public InvoiceControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new InvoiceController(this);
        }

        public new InvoiceController Controller
        {
            get { return (InvoiceController) base.Controller; }
        }

        #endregion

        #region IInvoiceView

        public AddressChooserController DeliveryAddressChooser
        {
            get { return deliveryAddressChooser.Controller; }
        }

        #endregion

        protected override ItemsControl CreateItemsView()
        {
            return new InvoiceItemsControl();
        }

        public override void SetDataBinding(Voucher voucher)
        {
            base.SetDataBinding(voucher);
            var invoice = voucher as Invoice;
            loadingPaymentTerms++;
            try
            {
                // Clears first, so an invoice without terms, or with terms not in the list, shows
                // none.
                paymentTerms.SelectedItem = null;
                if (invoice != null && invoice.PaymentTerms != null)
                    foreach (PaymentTerms terms in paymentTerms.Items)
                        if (terms.Name == invoice.PaymentTerms.Name)
                            paymentTerms.SelectedItem = terms;
            }
            finally
            {
                loadingPaymentTerms--;
            }
        }

        public override void SetLocked(bool isLocked)
        {
            base.SetLocked(isLocked);
            // The delivery address chooser is locked along with the base choosers.
            deliveryAddressChooser.Enabled = !isLocked;
        }

        public override void LoadCompanyProfileRelatedLists(CompanyProfile companyProfile)
        {
            base.LoadCompanyProfileRelatedLists(companyProfile);
            loadingPaymentTerms++;
            try
            {
                paymentTerms.Items.Clear();
                foreach (PaymentTerms terms in companyProfile.PaymentTerms)
                    paymentTerms.Items.Add(terms);
            }
            finally
            {
                loadingPaymentTerms--;
            }
        }

        /// <summary>
        /// Runs after the base constructor, so the three tools come after the base tools and before
        /// Related. The delivery chooser becomes the third header column, with the fields still
        /// last. Payment terms are not bound. They change only through SelectionChangeCommitted,
        /// which fires on user choices, and the counter check also skips commits during loading.
        /// </summary>
        private void InitializeComponent()
        {
            this.deliveryAddressChooser = new AddressChooserControl();
            this.deliveryDate = new WinfraDateTimeEditor();
            this.paymentTerms = new ComboBox();
            AddTool("CreateCreditNote", "Credit note");
            AddTool("CreateDeliveryNote", "Delivery note");
            AddTool("CreateContinuingInvoice", "Continuing invoice");
            this.deliveryAddressChooser.Name = "deliveryAddressChooser";
            AddHeader(this.deliveryAddressChooser);
            this.deliveryDate.Name = "deliveryDate";
            AddField(this.fields, "Delivery date", this.deliveryDate);
            Bind(this.deliveryDate, "DeliveryDate");
            this.paymentTerms.Name = "paymentTerms";
            this.paymentTerms.DropDownStyle = ComboBoxStyle.DropDownList;
            this.paymentTerms.DisplayMember = "Name";
            this.paymentTerms.SelectionChangeCommitted += (s, e) =>
            {
                if (loadingPaymentTerms == 0)
                    Controller.PaymentTermsSelected((PaymentTerms) paymentTerms.SelectedItem);
            };
            AddField(this.fields, "Payment terms", this.paymentTerms);
        }
    }
}
