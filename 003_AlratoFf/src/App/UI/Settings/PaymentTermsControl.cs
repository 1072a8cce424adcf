/*
 * Lays out the payment terms page, a list docked left beside an editor, and hands each child's
 * controller to the page's PaymentTermsController through List and Editor.
 */
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Settings;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.App.UI.Shared;

namespace Alrato.Ff.App.UI.Settings
{
    /// <summary>
    /// The payment terms page: the list on the left, the editor of the chosen terms on the right.
    /// </summary>
    public class PaymentTermsControl : ControlBase, IPaymentTermsView
    {
        private Splitter splitter;
        private PaymentTermsListControl paymentTermsListControl1;
        private EditPaymentTermsControl editPaymentTermsControl1;

        public PaymentTermsControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new PaymentTermsController(this);
        }

        public new PaymentTermsController Controller
        {
            get { return (PaymentTermsController) base.Controller; }
        }

        #endregion

        #region IPaymentTermsView

        public PaymentTermsListController List
        {
            get { return paymentTermsListControl1.Controller; }
        }

        public EditPaymentTermsController Editor
        {
            get { return editPaymentTermsControl1.Controller; }
        }

        #endregion

        /// <summary>
        /// The Fill editor is added first and the list last because WinForms docks the last-added
        /// control first: the list takes 220 pixels at the left, the splitter sits beside it, and
        /// the editor fills the rest.
        /// </summary>
        private void InitializeComponent()
        {
            this.splitter = new Splitter();
            this.paymentTermsListControl1 = new PaymentTermsListControl();
            this.editPaymentTermsControl1 = new EditPaymentTermsControl();
            this.SuspendLayout();
            this.paymentTermsListControl1.Name = "paymentTermsList";
            this.paymentTermsListControl1.Dock = DockStyle.Left;
            this.paymentTermsListControl1.Width = 220;
            this.splitter.Dock = DockStyle.Left;
            this.editPaymentTermsControl1.Name = "editPaymentTerms";
            this.editPaymentTermsControl1.Dock = DockStyle.Fill;
            this.Controls.Add(this.editPaymentTermsControl1);
            this.Controls.Add(this.splitter);
            this.Controls.Add(this.paymentTermsListControl1);
            this.Size = new System.Drawing.Size(680, 340);
            this.ResumeLayout(false);
        }
    }
}
