/*
 * Shows one e-mail template in three bound editors and writes each edit back as soon as an editor
 * is left. SetDataBinding hands the template to the binding manager bm and the base editing state,
 * then fills the editors or clears them. Each editor's Validated event calls Save, which ends in
 * OnSave writing the editors back through bm. The controller fills the shared context menu through
 * RegisterTemplateFunction, and a menu click inserts a function and saves through the same path as
 * leaving the editor.
 */
using System;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Settings;
using Alrato.Ff.Core.Entities;
using Alrato.WinForms.Editors;
using Infragistics.Win.Misc;

namespace Alrato.Ff.App.UI.Settings
{
    /// <summary>
    /// The editor of one e-mail template: name, subject and body, each saved when it is left.
    /// Template functions are inserted into subject and body from their context menu, and saved at once.
    /// </summary>
    public class EditEmailTemplateControl : ControlBase, IEditEmailTemplateView
    {
        private TableLayoutPanel table;
        private WinfraTextEditor txtName;
        private WinfraTextEditor txtSubject;
        private WinfraTextEditor txtBody;
        private ContextMenuStrip functionsMenu;

        public EditEmailTemplateControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new EditEmailTemplateController(this);
        }

        public new EditEmailTemplateController Controller
        {
            get { return (EditEmailTemplateController) base.Controller; }
        }

        #endregion

        #region IEditEmailTemplateView Members

        /// <summary>
        /// Passing null disables the whole table and blanks the three texts instead of filling from
        /// bm, so no stale template stays visible.
        /// </summary>
        public void SetDataBinding(EmailTemplate emailTemplate)
        {
            EditingObject = emailTemplate;
            bm.DataSource = emailTemplate;
            table.Enabled = emailTemplate != null;
            if (emailTemplate != null)
                bm.Fill(this);
            else
                txtName.Text = txtSubject.Text = txtBody.Text = string.Empty;
        }

        /// <summary>
        /// The caption is what the menu shows, while the function name kept in Tag is what a click
        /// inserts.
        /// </summary>
        public void RegisterTemplateFunction(string functionName, string caption)
        {
            ToolStripItem item = functionsMenu.Items.Add(caption);
            item.Tag = functionName;
        }

        #endregion

        /// <summary>
        /// singleControl is not used, so the whole form is saved, and nothing happens while bm has
        /// no data source.
        /// </summary>
        public override void OnSave(Control singleControl)
        {
            if (bm.DataSource != null)
                bm.Save(this);
        }

        private void editor_Validated(object sender, EventArgs e)
        {
            // Skips saving when no template is bound and while IsEditingObjectChanging is set.
            if (EditingObject != null && !IsEditingObjectChanging)
                Save();
        }

        private void functionsMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // SourceControl is the editor whose context menu was opened, and nothing is inserted
            // unless it is a TextBoxBase.
            var editor = functionsMenu.SourceControl as TextBoxBase;
            if (editor != null)
            {
                // The selection is replaced by the bracketed function name, so a Tag of X becomes
                // "[X]" at the caret.
                editor.SelectedText = "[" + e.ClickedItem.Tag + "]";
                // Inserting text does not leave the editor, so the validation handler is called
                // directly to save at once.
                editor_Validated(editor, e);
            }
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

        /// <summary>
        /// The binding expression doubles as the name suffix, so "Subject" gives a control named
        /// "txtSubject" bound to Subject, and every editor made here saves on Validated.
        /// </summary>
        private WinfraTextEditor TextEditor(string expression)
        {
            var editor = new WinfraTextEditor();
            editor.Name = "txt" + expression;
            editor.Dock = DockStyle.Fill;
            editor.Validated += new EventHandler(this.editor_Validated);
            this.bm.SetBindingExpression(editor, expression);
            return editor;
        }

        /// <summary>
        /// Only subject and body get the functions menu, and the table starts disabled until
        /// SetDataBinding receives a template.
        /// </summary>
        private void InitializeComponent()
        {
            this.functionsMenu = new System.Windows.Forms.ContextMenuStrip();
            this.functionsMenu.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.functionsMenu_ItemClicked);
            this.txtName = TextEditor("Name");
            this.txtSubject = TextEditor("Subject");
            this.txtSubject.ContextMenuStrip = this.functionsMenu;
            this.txtBody = TextEditor("Body");
            this.txtBody.Multiline = true;
            this.txtBody.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtBody.ContextMenuStrip = this.functionsMenu;
            this.table = new System.Windows.Forms.TableLayoutPanel();
            this.table.SuspendLayout();
            this.SuspendLayout();
            // 
            // table
            // 
            this.table.ColumnCount = 2;
            this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.table.RowCount = 3;
            this.table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.table.Controls.Add(new UltraLabel { Text = "Name", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 0);
            this.table.Controls.Add(this.txtName, 1, 0);
            this.table.Controls.Add(new UltraLabel { Text = "Subject", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 1);
            this.table.Controls.Add(this.txtSubject, 1, 1);
            this.table.Controls.Add(new UltraLabel { Text = "Text", AutoSize = true, Anchor = AnchorStyles.Left | AnchorStyles.Top }, 0, 2);
            this.table.Controls.Add(this.txtBody, 1, 2);
            this.table.Dock = System.Windows.Forms.DockStyle.Fill;
            this.table.Enabled = false;
            this.table.Name = "table";
            // 
            // EditEmailTemplateControl
            // 
            this.Controls.Add(this.table);
            this.Name = "EditEmailTemplateControl";
            this.Size = new System.Drawing.Size(500, 300);
            this.table.ResumeLayout(false);
            this.table.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
