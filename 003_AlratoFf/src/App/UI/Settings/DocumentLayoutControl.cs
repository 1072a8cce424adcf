/*
 * Builds the document layout settings page, with a toolbar above a split pane that lists layouts
 * on the left and edits the chosen one on the right. The view hands its two child controllers out
 * as List and Editor, so DocumentLayoutController can work with both panes. Every toolbar item
 * goes through tool_Click, which validates the editor first and then passes the item's Name and
 * Text to the controller.
 */
using System;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Settings;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.App.UI.Shared;
using Alrato.Ff.Localization;

namespace Alrato.Ff.App.UI.Settings
{
    /// <summary>
    /// The Settings page of the document layouts: the list of layouts beside the editor of the
    /// chosen one, and a toolbar that adds a layout of each document kind or deletes the chosen one.
    /// </summary>
    public class DocumentLayoutControl : ControlBase, IDocumentLayoutView
    {
        private ToolStrip toolStrip;
        private ToolStripDropDownButton btnNew;
        private ToolStripButton btnDelete;
        private SplitContainer split;
        private LayoutListControl layoutListControl1;
        private EditDocumentLayoutControl editDocumentLayoutControl1;

        public DocumentLayoutControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new DocumentLayoutController(this);
        }

        public new DocumentLayoutController Controller
        {
            get { return (DocumentLayoutController) base.Controller; }
        }

        #endregion

        #region IDocumentLayoutView Members

        public LayoutListController List
        {
            get { return layoutListControl1.Controller; }
        }

        public EditDocumentLayoutController Editor
        {
            get { return editDocumentLayoutControl1.Controller; }
        }

        #endregion

        /// <summary>
        /// The name of the tool is the controller's key; the caption of a new-layout tool is the
        /// name the new layout gets.
        /// </summary>
        private void tool_Click(object sender, EventArgs e)
        {
            var tool = (ToolStripItem) sender;
            // A field being edited is saved before the list changes under it.
            editDocumentLayoutControl1.Validate();
            // For a drop-down entry, Name is a key such as "NewInvoiceLayout" and Text is the
            // caption, such as Strings.Invoice; for the delete button, Name is "Delete".
            Controller.OnToolClick(tool.Name, tool.Text);
        }

        #region IView Members

        /// <summary>
        /// These explicit implementations map the view interfaces onto the control's own
        /// properties, so the controller can switch the wait cursor, visibility and enabling
        /// without holding a Control.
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
        /// Panel1 is the fixed panel, so when the page is resized only the editor side changes
        /// width; the list side starts 200 pixels wide.
        /// </summary>
        private void InitializeComponent()
        {
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.btnNew = new System.Windows.Forms.ToolStripDropDownButton();
            this.btnDelete = new System.Windows.Forms.ToolStripButton();
            this.split = new System.Windows.Forms.SplitContainer();
            this.layoutListControl1 = new Alrato.Ff.App.UI.Shared.LayoutListControl();
            this.editDocumentLayoutControl1 = new Alrato.Ff.App.UI.Settings.EditDocumentLayoutControl();
            this.split.Panel1.SuspendLayout();
            this.split.Panel2.SuspendLayout();
            this.split.SuspendLayout();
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
            this.btnNew.Text = "New layout";
            this.btnNew.DropDownItems.Add(new System.Windows.Forms.ToolStripMenuItem(Strings.Invoice) { Name = "NewInvoiceLayout" });
            this.btnNew.DropDownItems.Add(new System.Windows.Forms.ToolStripMenuItem(Strings.CreditNote) { Name = "NewCreditNoteLayout" });
            this.btnNew.DropDownItems.Add(new System.Windows.Forms.ToolStripMenuItem(Strings.Quote) { Name = "NewQuoteLayout" });
            this.btnNew.DropDownItems.Add(new System.Windows.Forms.ToolStripMenuItem(Alrato.Ff.Core.Properties.Resources.SalesOrder) { Name = "NewSalesOrderLayout" });
            this.btnNew.DropDownItems.Add(new System.Windows.Forms.ToolStripMenuItem(Strings.DeliveryNote) { Name = "NewDeliveryNoteLayout" });
            this.btnNew.DropDownItems.Add(new System.Windows.Forms.ToolStripMenuItem(Strings.Reminder) { Name = "NewReminderLayout" });
            this.btnNew.DropDownItems.Add(new System.Windows.Forms.ToolStripMenuItem("Sales document") { Name = "NewSalesDocumentLayout" });
            foreach (System.Windows.Forms.ToolStripItem item in this.btnNew.DropDownItems)
                item.Click += new System.EventHandler(this.tool_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.Name = "Delete";
            this.btnDelete.Text = "Delete";
            this.btnDelete.Click += new System.EventHandler(this.tool_Click);
            // 
            // split
            // 
            this.split.Dock = System.Windows.Forms.DockStyle.Fill;
            this.split.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.split.Size = new System.Drawing.Size(700, 300);
            this.split.Name = "split";
            this.split.Panel1.Controls.Add(this.layoutListControl1);
            this.split.Panel2.Controls.Add(this.editDocumentLayoutControl1);
            this.split.SplitterDistance = 200;
            // 
            // layoutListControl1
            // 
            this.layoutListControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutListControl1.Name = "layoutListControl1";
            // 
            // editDocumentLayoutControl1
            // 
            this.editDocumentLayoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.editDocumentLayoutControl1.Name = "editDocumentLayoutControl1";
            // 
            // DocumentLayoutControl
            // 
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(233)))), ((int)(((byte)(241)))), ((int)(((byte)(251)))));
            this.Controls.Add(this.split);
            this.Controls.Add(this.toolStrip);
            this.Name = "DocumentLayoutControl";
            this.Size = new System.Drawing.Size(840, 600);
            this.split.Panel1.ResumeLayout(false);
            this.split.Panel2.ResumeLayout(false);
            this.split.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
