/*
 * Places the template list and the template editor side by side in a split container. The view
 * creates no logic of its own and exposes the two child controls' controllers through List and
 * Editor to EmailTemplateController.
 */
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Settings;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.App.UI.Shared;

namespace Alrato.Ff.App.UI.Settings
{
    /// <summary>
    /// The e-mail templates: the list beside the editor of the chosen template.
    /// </summary>
    public class EmailTemplateControl : ControlBase, IEmailTemplateView
    {
        private SplitContainer split;
        private EmailTemplateListControl emailTemplateListControl1;
        private EditEmailTemplateControl editEmailTemplateControl1;

        public EmailTemplateControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new EmailTemplateController(this);
        }

        public new EmailTemplateController Controller
        {
            get { return (EmailTemplateController) base.Controller; }
        }

        #endregion

        #region IEmailTemplateView Members

        /// <summary>
        /// Returns the controller of the list control created in InitializeComponent.
        /// </summary>
        public EmailTemplateListController List
        {
            get { return emailTemplateListControl1.Controller; }
        }

        /// <summary>
        /// Returns the controller of the embedded editor, the EditEmailTemplateController created
        /// by that editor.
        /// </summary>
        public EditEmailTemplateController Editor
        {
            get { return editEmailTemplateControl1.Controller; }
        }

        #endregion

        #region IView Members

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
        /// FixedPanel keeps the list panel at its 200-pixel width when the control is resized, so
        /// only the editor grows or shrinks.
        /// </summary>
        private void InitializeComponent()
        {
            this.split = new System.Windows.Forms.SplitContainer();
            this.emailTemplateListControl1 = new Alrato.Ff.App.UI.Shared.EmailTemplateListControl();
            this.editEmailTemplateControl1 = new Alrato.Ff.App.UI.Settings.EditEmailTemplateControl();
            this.split.Panel1.SuspendLayout();
            this.split.Panel2.SuspendLayout();
            this.split.SuspendLayout();
            this.SuspendLayout();
            // 
            // split
            // 
            this.split.Dock = System.Windows.Forms.DockStyle.Fill;
            this.split.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.split.Size = new System.Drawing.Size(700, 300);
            this.split.Name = "split";
            this.split.Panel1.Controls.Add(this.emailTemplateListControl1);
            this.split.Panel2.Controls.Add(this.editEmailTemplateControl1);
            this.split.SplitterDistance = 200;
            // 
            // emailTemplateListControl1
            // 
            this.emailTemplateListControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.emailTemplateListControl1.Name = "emailTemplateListControl1";
            // 
            // editEmailTemplateControl1
            // 
            this.editEmailTemplateControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.editEmailTemplateControl1.Name = "editEmailTemplateControl1";
            // 
            // EmailTemplateControl
            // 
            this.Controls.Add(this.split);
            this.Name = "EmailTemplateControl";
            this.Size = new System.Drawing.Size(700, 320);
            this.split.Panel1.ResumeLayout(false);
            this.split.Panel2.ResumeLayout(false);
            this.split.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
