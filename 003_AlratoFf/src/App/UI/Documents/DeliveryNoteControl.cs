/*
 * Delivery note editor built on ItemsDocumentControl. It adds an Invoice tool named CreateInvoice,
 * a billing address chooser in the header and a delivery note item grid.
 */
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Documents;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.App.UI.Shared;

namespace Alrato.Ff.App.UI.Documents
{
    /// <summary>
    /// The delivery note editor: a document with lines without prices, delivered to its address and
    /// billed to the billing address chosen beside it, and the tool that makes an invoice of it.
    /// </summary>
    public class DeliveryNoteControl : ItemsDocumentControl, IDeliveryNoteView
    {
        private AddressChooserControl billingAddressChooser;

        public DeliveryNoteControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new DeliveryNoteController(this);
        }

        public new DeliveryNoteController Controller
        {
            get { return (DeliveryNoteController) base.Controller; }
        }

        #endregion

        #region IDeliveryNoteView

        public new DeliveryNoteItemsController Items
        {
            get { return (DeliveryNoteItemsController) base.Items; }
        }

        public AddressChooserController BillingAddressChooser
        {
            get { return billingAddressChooser.Controller; }
        }

        #endregion

        protected override ItemsControl CreateItemsView()
        {
            return new DeliveryNoteItemsControl();
        }

        /// <summary>
        /// The chooser is added by this class, so it is locked here together with whatever the base
        /// locks.
        /// </summary>
        public override void SetLocked(bool isLocked)
        {
            base.SetLocked(isLocked);
            billingAddressChooser.Enabled = !isLocked;
        }

        /// <summary>
        /// The chooser is made before AddHeader receives it, and AddFiller is called last, after
        /// the header.
        /// </summary>
        private void InitializeComponent()
        {
            this.billingAddressChooser = new AddressChooserControl();
            AddTool("CreateInvoice", "Invoice");
            this.billingAddressChooser.Name = "billingAddressChooser";
            AddHeader(this.billingAddressChooser);
            FieldTable.AddFiller(this.fields);
        }
    }
}
