/*
 * Wraps a number-series editor in an expandable group box with an "always use default" check box,
 * and keeps the host sized to the group box. The constructor builds the designer controls, sizes
 * the host and sets localized texts. It then loads the check box state from the user setting that
 * matches the inner controller's number series type. Toggling the check box reports the new state
 * to that controller. Expanding or collapsing the group box changes its size, which resizes the
 * host through UpdateSize.
 */
#region

using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using Alrato.Ff.Useful.Extensions;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Settings;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Localization;

#endregion

namespace Alrato.Ff.App.UI.Settings
{
    public class EntityNumberSeriesGroupBoxControl : ControlBase
    {
        #region Fields and constructor

        #region Designer fields

        private IContainer components;
        private UltraExpandableGroupBox groupBox;
        private UltraExpandableGroupBoxPanel ultraExpandableGroupBoxPanel1;
        private EntityNumberSeriesControl entityNumberSeriesControl1;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor alwaysDefaultChk;

        #endregion

        #region Constructor

        public EntityNumberSeriesGroupBoxControl()
        {
            InitializeComponent();
            UpdateSize();

            #region Set Localization texts

            groupBox.Text = Dialogs.NumberSeries;
            alwaysDefaultChk.Text = Strings.AlwaysUseDefaultNumberSeries;

            #endregion

            // The inner controller's NumberSeriesUsage picks which per-type user setting seeds the
            // check box. A type not listed here leaves the box unchecked, as the designer created
            // it. CheckedChanged is already wired by InitializeComponent, so a loaded value that
            // differs from the current state is also passed on to the controller.
            switch (InnerController.NumberSeriesUsage)
            {
                case NumberSeriesType.Invoice:
                    alwaysDefaultChk.Checked = UserSettings.Default.AlwaysUseDefaultInvoiceNumberSeries;
                    break;

                case NumberSeriesType.CreditNote:
                    alwaysDefaultChk.Checked = UserSettings.Default.AlwaysUseDefaultCreditNoteNumberSeries;
                    break;

                case NumberSeriesType.SalesOrders:
                    alwaysDefaultChk.Checked = UserSettings.Default.AlwaysUseDefaultSalesOrdersNumberSeries;
                    break;

                case NumberSeriesType.Quote:
                    alwaysDefaultChk.Checked = UserSettings.Default.AlwaysUseDefaultQuoteNumberSeries;
                    break;

                case NumberSeriesType.DeliveryNote:
                    alwaysDefaultChk.Checked = UserSettings.Default.AlwaysUseDefaultDeliveryNoteNumberSeries;
                    break;

                case NumberSeriesType.Reminder:
                    alwaysDefaultChk.Checked = UserSettings.Default.AlwaysUseDefaultReminderNumberSeries;
                    break;

                case NumberSeriesType.Customer:
                    alwaysDefaultChk.Checked = UserSettings.Default.AlwaysUseDefaultCustomerNumberSeries;
                    break;

                case NumberSeriesType.Payment:
                    alwaysDefaultChk.Checked = UserSettings.Default.AlwaysUseDefaultPaymentNumberSeries;
                    break;

                case NumberSeriesType.Correction:
                    alwaysDefaultChk.Checked =
                        UserSettings.Default.AlwaysUseDefaultCorrectionNumberSeries;
                    break;

                case NumberSeriesType.CashDiscount:
                    alwaysDefaultChk.Checked =
                        UserSettings.Default.AlwaysUseDefaultCashDiscountNumberSeries;
                    break;
            }
        }

        /// <summary>
        /// Group box size changes, such as those from expanding or collapsing, are forwarded here
        /// so the host follows the box.
        /// </summary>
        private void groupBox_SizeChanged(object sender, System.EventArgs e)
        {
            UpdateSize();
        }

        /// <summary>
        /// The client area equals the group box size plus padding. With the designer values, a
        /// 693×163 box and a top padding of 5 give 693×168. A collapsed box shrinks the host in the
        /// same way.
        /// </summary>
        private void UpdateSize()
        {
            ClientSize = new Size(groupBox.Size.Width + Padding.Horizontal, groupBox.Size.Height + Padding.Vertical);
        }

        #endregion

        #endregion

        #region Methods and finalize

        #region Properties

        /// <summary>
        /// Setting Caption replaces the localized title assigned in the constructor.
        /// </summary>
        public string Caption
        {
            get { return groupBox.Text; }
            set { groupBox.Text = value; }
        }

        /// <summary>
        /// Read-only pass-through to the embedded EntityNumberSeriesControl's controller. Both the
        /// constructor switch and the check box handler rely on it.
        /// </summary>
        public EntityNumberSeriesController InnerController
        {
            get { return entityNumberSeriesControl1.Controller; }
        }

        /// <summary>
        /// Hidden from designer serialization, so the inner group box is not written out as a
        /// property of the host.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public UltraExpandableGroupBox GroupBox
        {
            get { return groupBox; }
        }

        /// <summary>
        /// DefaultValue only tells the designer which value need not be serialized. The actual
        /// state lives in the group box.
        /// </summary>
        [DefaultValue(true)]
        public bool Expanded
        {
            get { return groupBox.Expanded; }
            set { groupBox.Expanded = value; }
        }

        #endregion

        #region Events

        /// <summary>
        /// Every change of the check box is forwarded to the controller, including a change made by
        /// the constructor.
        /// </summary>
        private void alwaysDefaultChk_CheckedChanged(object sender, System.EventArgs e)
        {
            InnerController.OnChangeAlwaysUseDefault(alwaysDefaultChk.Checked);
        }

        #endregion

        #region Dispose template

        /// <summary>
        /// Designer components are disposed before the base class releases the control and its
        /// children.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Designer generated code

        /// <summary>
        /// <para>This call is required by the Windows Form Designer.</para>
        /// <para>Do not modify the contents of this method with the code editor.</para>
        /// </summary> 
        private void InitializeComponent()
        {
            this.groupBox = new global::Infragistics.Win.Misc.UltraExpandableGroupBox();
            this.ultraExpandableGroupBoxPanel1 = new global::Infragistics.Win.Misc.UltraExpandableGroupBoxPanel();
            this.alwaysDefaultChk = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.entityNumberSeriesControl1 = new Alrato.Ff.App.UI.Settings.EntityNumberSeriesControl();
            ((System.ComponentModel.ISupportInitialize)(this.groupBox)).BeginInit();
            this.groupBox.SuspendLayout();
            this.ultraExpandableGroupBoxPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.alwaysDefaultChk)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.entityNumberSeriesControl1)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox
            // 
            this.groupBox.BindingContext = new System.Windows.Forms.BindingContext();
            this.groupBox.Controls.Add(this.ultraExpandableGroupBoxPanel1);
            this.groupBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox.ExpandedSize = new System.Drawing.Size(693, 163);
            this.groupBox.Location = new System.Drawing.Point(0, 5);
            this.groupBox.Name = "groupBox";
            this.groupBox.Size = new System.Drawing.Size(693, 163);
            this.groupBox.TabIndex = 0;
            this.groupBox.Text = "Number series";
            this.groupBox.SizeChanged += new System.EventHandler(this.groupBox_SizeChanged);
            // 
            // ultraExpandableGroupBoxPanel1
            // 
            this.ultraExpandableGroupBoxPanel1.BindingContext = new System.Windows.Forms.BindingContext();
            this.ultraExpandableGroupBoxPanel1.Controls.Add(this.alwaysDefaultChk);
            this.ultraExpandableGroupBoxPanel1.Controls.Add(this.entityNumberSeriesControl1);
            this.ultraExpandableGroupBoxPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ultraExpandableGroupBoxPanel1.Location = new System.Drawing.Point(3, 19);
            this.ultraExpandableGroupBoxPanel1.Name = "ultraExpandableGroupBoxPanel1";
            this.ultraExpandableGroupBoxPanel1.Size = new System.Drawing.Size(687, 141);
            this.ultraExpandableGroupBoxPanel1.TabIndex = 0;
            // 
            // alwaysDefaultChk
            // 
            this.alwaysDefaultChk.BindingContext = new System.Windows.Forms.BindingContext();
            this.alwaysDefaultChk.Location = new System.Drawing.Point(427, 4);
            this.alwaysDefaultChk.Name = "alwaysDefaultChk";
            this.alwaysDefaultChk.Size = new System.Drawing.Size(257, 20);
            this.alwaysDefaultChk.TabIndex = 1;
            this.alwaysDefaultChk.Text = "Always use default number series";
            this.alwaysDefaultChk.CheckedChanged += new System.EventHandler(this.alwaysDefaultChk_CheckedChanged);
            // 
            // entityNumberSeriesControl1
            // 
            this.entityNumberSeriesControl1.AutoSize = true;
            this.entityNumberSeriesControl1.BindingContext = new System.Windows.Forms.BindingContext();
            this.entityNumberSeriesControl1.Cursor = System.Windows.Forms.Cursors.Default;
            this.entityNumberSeriesControl1.Dirty = false;
            this.entityNumberSeriesControl1.DisableSaveOnNoAccess = true;
            this.entityNumberSeriesControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.entityNumberSeriesControl1.Location = new System.Drawing.Point(0, 0);
            this.entityNumberSeriesControl1.MaximumSize = new System.Drawing.Size(420, 0);
            this.entityNumberSeriesControl1.MinimumSize = new System.Drawing.Size(200, 100);
            this.entityNumberSeriesControl1.Name = "entityNumberSeriesControl1";
            this.entityNumberSeriesControl1.Padding = new System.Windows.Forms.Padding(3);
            this.entityNumberSeriesControl1.Size = new System.Drawing.Size(420, 141);
            this.entityNumberSeriesControl1.TabIndex = 0;
            // 
            // EntityNumberSeriesGroupBoxControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(233)))), ((int)(((byte)(241)))), ((int)(((byte)(251)))));
            this.BindingContext = new System.Windows.Forms.BindingContext();
            this.Controls.Add(this.groupBox);
            this.Name = "EntityNumberSeriesGroupBoxControl";
            this.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.Size = new System.Drawing.Size(693, 325);
            ((System.ComponentModel.ISupportInitialize)(this.groupBox)).EndInit();
            this.groupBox.ResumeLayout(false);
            this.ultraExpandableGroupBoxPanel1.ResumeLayout(false);
            this.ultraExpandableGroupBoxPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.alwaysDefaultChk)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.entityNumberSeriesControl1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        #endregion
    }
}
