/*
 * Shows e-mail templates in a list box by name, under a tool strip whose New and Delete buttons
 * send their names to the EmailTemplateListController as keys. A selection change made by the user
 * goes to OnActivate and a double click to OnDoubleClick. LoadList refills the list and keeps the
 * earlier selection if the same template is still there; its loading flag silences the selection
 * event during the refill, after which LoadList reports any change itself. The explicit IView and
 * IControlView members map those interfaces onto the control's UseWaitCursor, Visible and Enabled.
 */
using System;
using System.Windows.Forms;
using Alrato.Data.Entities;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.UI.Shared
{
    /// <summary>
    /// The e-mail templates of the company profile, with New and Delete; choosing one activates it.
    /// </summary>
    public class EmailTemplateListControl : ControlBase, IEmailTemplateListView
    {
        private ToolStrip toolStrip;
        private ToolStripButton btnNew;
        private ToolStripButton btnDelete;
        private ListBox lstTemplates;

        /// <summary>
        /// Set while the list is filled, so the selection kept there is not taken for a choice.
        /// </summary>
        private bool loading;

        public EmailTemplateListControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new EmailTemplateListController(this);
        }

        public new EmailTemplateListController Controller
        {
            get { return (EmailTemplateListController) base.Controller; }
        }

        #endregion

        #region IEmailTemplateListView Members

        public void LoadList(DataObjectCollection<EmailTemplate> collection)
        {
            // Taken before Clear, which drops the selection.
            var selected = lstTemplates.SelectedItem as EmailTemplate;
            loading = true;
            try
            {
                lstTemplates.Items.Clear();
                foreach (EmailTemplate template in collection)
                    lstTemplates.Items.Add(template);
                // The old selection comes back only if the template is still among the new items;
                // otherwise nothing is selected.
                if (selected != null && lstTemplates.Items.Contains(selected))
                    lstTemplates.SelectedItem = selected;
            }
            finally
            {
                loading = false;
            }
            // If a selected template is gone, the selection went from it to null and
            // OnActivate(null) is sent; if it was kept, nothing is sent; if nothing was selected
            // before or after, only Delete is disabled.
            if (lstTemplates.SelectedItem != selected)
                Controller.OnActivate(lstTemplates.SelectedItem as EmailTemplate);
            else if (selected == null)
                SetAllowDelete(false);
        }

        public void SelectEmailTemplate(EmailTemplate reminderTerms)
        {
            // Unlike LoadList, this does not set loading, so a change of selection reaches the
            // controller through SelectedIndexChanged.
            lstTemplates.SelectedItem = reminderTerms;
        }

        public void SetAllowDelete(bool allowDelete)
        {
            btnDelete.Enabled = allowDelete;
        }

        #endregion

        private void lstTemplates_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!loading)
                Controller.OnActivate(lstTemplates.SelectedItem as EmailTemplate);
        }

        private void lstTemplates_DoubleClick(object sender, EventArgs e)
        {
            var template = lstTemplates.SelectedItem as EmailTemplate;
            if (template != null)
                Controller.OnDoubleClick(template);
        }

        private void lstTemplates_Format(object sender, ListControlConvertEventArgs e)
        {
            var template = e.ListItem as EmailTemplate;
            // Items that are not templates keep the list box's default text.
            if (template != null)
                e.Value = template.Name;
        }

        /// <summary>
        /// The name of the tool is the controller's key.
        /// </summary>
        private void tool_Click(object sender, EventArgs e)
        {
            // The keys are "New" and "Delete", the Name values set in InitializeComponent;
            // renaming a button changes the key the controller receives.
            Controller.OnToolClick(((ToolStripItem) sender).Name);
        }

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

        private void InitializeComponent()
        {
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.btnNew = new System.Windows.Forms.ToolStripButton();
            this.btnDelete = new System.Windows.Forms.ToolStripButton();
            this.lstTemplates = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.btnNew, this.btnDelete });
            this.toolStrip.Name = "toolStrip";
            // 
            // btnNew
            // 
            this.btnNew.Name = "New";
            this.btnNew.Text = "New";
            this.btnNew.Click += new System.EventHandler(this.tool_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.Enabled = false;
            this.btnDelete.Name = "Delete";
            this.btnDelete.Text = "Delete";
            this.btnDelete.Click += new System.EventHandler(this.tool_Click);
            // 
            // lstTemplates
            // 
            this.lstTemplates.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstTemplates.FormattingEnabled = true;
            this.lstTemplates.IntegralHeight = false;
            this.lstTemplates.Name = "lstTemplates";
            this.lstTemplates.Format += new System.Windows.Forms.ListControlConvertEventHandler(this.lstTemplates_Format);
            this.lstTemplates.SelectedIndexChanged += new System.EventHandler(this.lstTemplates_SelectedIndexChanged);
            this.lstTemplates.DoubleClick += new System.EventHandler(this.lstTemplates_DoubleClick);
            // 
            // EmailTemplateListControl
            // 
            this.Controls.Add(this.lstTemplates);
            this.Controls.Add(this.toolStrip);
            this.Name = "EmailTemplateListControl";
            this.Size = new System.Drawing.Size(200, 300);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
