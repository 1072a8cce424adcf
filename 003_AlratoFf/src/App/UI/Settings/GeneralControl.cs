/*
 * Hosts the e-mail template editor in an expandable group on an auto-scrolling panel. The control
 * implements IGeneralView so that GeneralController, which CreateController returns, can bring
 * that editor into view.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Settings;
using Infragistics.Win.Misc;

namespace Alrato.Ff.App.UI.Settings
{
    /// <summary>
    /// The General page of the Settings area; its one group holds the e-mail templates.
    /// </summary>
    public class GeneralControl : ControlBase, IGeneralView
    {
        private Panel fillPanel;
        private UltraExpandableGroupBox groupEmailTemplates;
        private EmailTemplateControl emailTemplateControl1;

        public GeneralControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new GeneralController(this);
        }

        public new GeneralController Controller
        {
            get { return (GeneralController) base.Controller; }
        }

        #endregion

        #region IGeneralView Members

        public void ActivateEmailTemplatesView()
        {
            // A collapsed group would leave the editor hidden, so the group is expanded before
            // focus moves to it.
            groupEmailTemplates.Expanded = true;
            emailTemplateControl1.Focus();
        }

        #endregion

        #region IView Members

        /// <summary>
        /// These explicit IView and IControlView members forward to the control's own
        /// UseWaitCursor, Visible and Enabled.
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
        /// The group is docked to the top of an auto-scrolling panel, so the page scrolls if it is
        /// made shorter than the group.
        /// </summary>
        private void InitializeComponent()
        {
            this.fillPanel = new System.Windows.Forms.Panel();
            this.groupEmailTemplates = new Infragistics.Win.Misc.UltraExpandableGroupBox();
            this.emailTemplateControl1 = new Alrato.Ff.App.UI.Settings.EmailTemplateControl();
            ((System.ComponentModel.ISupportInitialize)(this.groupEmailTemplates)).BeginInit();
            this.SuspendLayout();
            // 
            // fillPanel
            // 
            this.fillPanel.AutoScroll = true;
            this.fillPanel.Controls.Add(this.groupEmailTemplates);
            this.fillPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fillPanel.Name = "fillPanel";
            // 
            // groupEmailTemplates
            // 
            this.groupEmailTemplates.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupEmailTemplates.ExpandedSize = new System.Drawing.Size(700, 340);
            this.groupEmailTemplates.Size = new System.Drawing.Size(700, 340);
            this.groupEmailTemplates.Name = "groupEmailTemplates";
            this.groupEmailTemplates.Text = "E-mail templates";
            this.groupEmailTemplates.Panel.Controls.Add(this.emailTemplateControl1);
            // 
            // emailTemplateControl1
            // 
            this.emailTemplateControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.emailTemplateControl1.Name = "emailTemplateControl1";
            // 
            // GeneralControl
            // 
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(233)))), ((int)(((byte)(241)))), ((int)(((byte)(251)))));
            this.Controls.Add(this.fillPanel);
            this.Name = "GeneralControl";
            this.Size = new System.Drawing.Size(720, 400);
            ((System.ComponentModel.ISupportInitialize)(this.groupEmailTemplates)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
