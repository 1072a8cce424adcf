/*
 * Builds ten EntityNumberSeriesControl editors, one per numbered type, each in its own expandable
 * group on an auto-scrolling panel. Each editor's typed Controller is exposed through
 * INumberSeriesView, so NumberSeriesController can reach every per-type editor through these
 * properties rather than through the controls.
 */
using System.Drawing;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Settings;
using Alrato.Ff.Localization;
using Infragistics.Win.Misc;

namespace Alrato.Ff.App.UI.Settings
{
    /// <summary>
    /// The Settings page of the number series: one series editor per numbered type, each in its
    /// own group.
    /// </summary>
    public class NumberSeriesControl : ControlBase, INumberSeriesView
    {
        private Panel fillPanel;
        /// <summary>
        /// Each field is set by AddGroup in InitializeComponent; the order of the calls there is
        /// the order of the groups on the page.
        /// </summary>
        private EntityNumberSeriesControl customerSeries;
        private EntityNumberSeriesControl invoiceSeries;
        private EntityNumberSeriesControl creditNoteSeries;
        private EntityNumberSeriesControl quoteSeries;
        private EntityNumberSeriesControl salesOrderSeries;
        private EntityNumberSeriesControl deliveryNoteSeries;
        private EntityNumberSeriesControl reminderSeries;
        private EntityNumberSeriesControl paymentSeries;
        private EntityNumberSeriesControl correctionSeries;
        private EntityNumberSeriesControl cashDiscountSeries;

        public NumberSeriesControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new NumberSeriesController(this);
        }

        public new NumberSeriesController Controller
        {
            get { return (NumberSeriesController) base.Controller; }
        }

        #endregion

        #region INumberSeriesView Members

        /// <summary>
        /// Each property returns the child editor's typed Controller, with no logic of this page in
        /// between.
        /// </summary>
        public EntityNumberSeriesController CustomerNumberSeries
        {
            get { return customerSeries.Controller; }
        }

        public EntityNumberSeriesController InvoiceNumberSeries
        {
            get { return invoiceSeries.Controller; }
        }

        public EntityNumberSeriesController CreditNoteNumberSeries
        {
            get { return creditNoteSeries.Controller; }
        }

        public EntityNumberSeriesController QuoteNumberSeries
        {
            get { return quoteSeries.Controller; }
        }

        public EntityNumberSeriesController SalesOrderNumberSeries
        {
            get { return salesOrderSeries.Controller; }
        }

        public EntityNumberSeriesController DeliveryNoteNumberSeries
        {
            get { return deliveryNoteSeries.Controller; }
        }

        public EntityNumberSeriesController ReminderNumberSeries
        {
            get { return reminderSeries.Controller; }
        }

        public EntityNumberSeriesController PaymentNumberSeries
        {
            get { return paymentSeries.Controller; }
        }

        public EntityNumberSeriesController CorrectionNumberSeries
        {
            get { return correctionSeries.Controller; }
        }

        public EntityNumberSeriesController CashDiscountNumberSeries
        {
            get { return cashDiscountSeries.Controller; }
        }

        #endregion

        #region IView Members

        /// <summary>
        /// These explicit interface members forward to the control's own properties.
        /// </summary>
        bool IView.UseWaitCursor
        {
            get { return UseWaitCursor; }
            set { UseWaitCursor = value; }
        }

        bool IView.Visible
        {
            get { return Visible; }
            set { Visible = value; }
        }

        bool IControlView.Enabled
        {
            get { return Enabled; }
            set { Enabled = value; }
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Puts the series editor in a group captioned with the type it numbers; the groups stack
        /// from the top in the order they are added.
        /// </summary>
        private EntityNumberSeriesControl AddGroup(string caption)
        {
            var series = new EntityNumberSeriesControl();
            series.Dock = DockStyle.Fill;
            var group = new UltraExpandableGroupBox();
            group.Text = caption;
            group.Dock = DockStyle.Top;
            // Ten groups of 170 pixels stand 1700 pixels high, more than the 600-pixel page, so
            // the auto-scrolling panel scrolls.
            group.ExpandedSize = new Size(600, 170);
            group.Size = group.ExpandedSize;
            group.Panel.Controls.Add(series);
            fillPanel.Controls.Add(group);
            // Docking is laid out from the back of the z-order, so the group brought to the front
            // is placed last, below the ones added before it. Customer, added first, ends at the
            // back and sits at the top, and Cash discount sits at the bottom. Without this call
            // the groups would stack in reverse order.
            group.BringToFront();
            return series;
        }

        /// <summary>
        /// fillPanel is created before the AddGroup calls because each call adds its group to it.
        /// The call order sets the order of the groups from the top, with Customer first.
        /// </summary>
        private void InitializeComponent()
        {
            this.fillPanel = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // fillPanel
            // 
            this.fillPanel.AutoScroll = true;
            this.fillPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fillPanel.Name = "fillPanel";
            this.customerSeries = AddGroup(Strings.Customer);
            this.invoiceSeries = AddGroup(Strings.Invoice);
            this.creditNoteSeries = AddGroup(Strings.CreditNote);
            this.quoteSeries = AddGroup(Strings.Quote);
            this.salesOrderSeries = AddGroup(Alrato.Ff.Core.Properties.Resources.SalesOrder);
            this.deliveryNoteSeries = AddGroup(Strings.DeliveryNote);
            this.reminderSeries = AddGroup(Strings.Reminder);
            this.paymentSeries = AddGroup(Strings.Payment);
            this.correctionSeries = AddGroup(Strings.Correction);
            this.cashDiscountSeries = AddGroup(Strings.CashDiscount);
            // 
            // NumberSeriesControl
            // 
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(233)))), ((int)(((byte)(241)))), ((int)(((byte)(251)))));
            this.Controls.Add(this.fillPanel);
            this.Name = "NumberSeriesControl";
            this.Size = new System.Drawing.Size(640, 600);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
