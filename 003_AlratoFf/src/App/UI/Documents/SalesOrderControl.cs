/*
 * The sales order editor adds a delivery date and payment terms to the sales document fields. It
 * also adds tools to create a delivery note and an invoice, and uses the sales order grid and
 * controller. When a voucher is bound, the terms combo shows the order's terms. When the terms are
 * chosen, the selection goes to the controller.
 */
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Documents;
using Alrato.Ff.Core.Entities;
using Alrato.WinForms.Editors;

namespace Alrato.Ff.App.UI.Documents
{
    /// <summary>
    /// The sales order editor: a sales document with its delivery date and payment terms, and the
    /// tools that make an invoice or a delivery note of what is not yet invoiced or delivered.
    /// </summary>
    public class SalesOrderControl : SalesDocumentControl, ISalesOrderView
    {
        private WinfraDateTimeEditor deliveryDate;
        private PaymentTermsComboBox paymentTerms;

        public SalesOrderControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            // Gives the order's controller, so this interface and the inherited ones all resolve
            // to it.
            return new SalesOrderController(this);
        }

        public new SalesOrderController Controller
        {
            get { return (SalesOrderController) base.Controller; }
        }

        #endregion

        protected override ItemsControl CreateItemsView()
        {
            // Replaces the sales item grid of the base class with the order grid.
            return new SalesOrderItemsControl();
        }

        public override void SetDataBinding(Voucher voucher)
        {
            base.SetDataBinding(voucher);
            var order = voucher as SalesOrder;
            // A voucher that is not a SalesOrder shows no terms.
            paymentTerms.ShowTerms(order == null ? null : order.PaymentTerms);
        }

        public override void LoadCompanyProfileRelatedLists(CompanyProfile companyProfile)
        {
            base.LoadCompanyProfileRelatedLists(companyProfile);
            // The terms on offer come from the company profile, so they change with it.
            paymentTerms.LoadTerms(companyProfile);
        }

        /// <summary>
        /// The base constructor has already added the VAT fields, so these come after them. The
        /// tool names are the commands the base class routes. Terms are not bound like the date
        /// field but passed on when chosen, and the filler after the last field takes up the rest
        /// of the table.
        /// </summary>
        private void InitializeComponent()
        {
            this.deliveryDate = new WinfraDateTimeEditor();
            this.paymentTerms = new PaymentTermsComboBox();
            AddTool("CreateDeliveryNote", "Delivery note");
            AddTool("CreateInvoice", "Invoice");
            this.deliveryDate.Name = "deliveryDate";
            AddField(this.fields, "Delivery date", this.deliveryDate);
            Bind(this.deliveryDate, "DeliveryDate");
            this.paymentTerms.Name = "paymentTerms";
            this.paymentTerms.Chosen += (s, e) => Controller.PaymentTermsSelected((PaymentTerms) paymentTerms.SelectedItem);
            AddField(this.fields, "Payment terms", this.paymentTerms);
            FieldTable.AddFiller(this.fields);
        }
    }
}
