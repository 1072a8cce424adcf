/*
 * Lists the documents the controller supplies, one row per document with the document's ID in the
 * row's Tag. When OK or a double click reports a choice, the controller reads the chosen ID
 * through SelectedDocumentId. After loading, the first row is selected, and neither OK nor a
 * double click does anything while no row is selected.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.UI.Shared
{
    /// <summary>
    /// The window that picks one of the documents the controller lists (number, date, customer);
    /// OK, or a double click, tells the controller.
    /// </summary>
    public class SelectDocumentControl : ControlBase, ISelectDocumentView
    {
        private ListView documents;
        private FlowLayoutPanel buttons;
        private Button ok;
        private Button cancel;

        public SelectDocumentControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new SelectDocumentController(this);
        }

        public new SelectDocumentController Controller
        {
            get { return (SelectDocumentController) base.Controller; }
        }

        #endregion

        #region ISelectDocumentView

        /// <summary>
        /// 0 means no row is selected; otherwise this reads back the ID that LoadDocuments stored
        /// in the row's Tag.
        /// </summary>
        public long SelectedDocumentId
        {
            get { return documents.SelectedItems.Count == 0 ? 0 : (long) documents.SelectedItems[0].Tag; }
        }

        public void LoadDocuments(IEnumerable<Document> documents)
        {
            // BeginUpdate and EndUpdate hold off repainting while all the rows are replaced.
            this.documents.BeginUpdate();
            this.documents.Items.Clear();
            foreach (Document document in documents)
            {
                // Columns are name, short date and customer; the customer cell is empty when a
                // document has no customer.
                var item = new ListViewItem(new[] { document.Name, document.Date.ToShortDateString(),
                    document.Customer == null ? string.Empty : document.Customer.ToString() });
                item.Tag = document.ID;
                this.documents.Items.Add(item);
            }
            // Selecting the first row lets OK work without a click first.
            if (this.documents.Items.Count > 0)
                this.documents.Items[0].Selected = true;
            this.documents.EndUpdate();
        }

        #endregion

        /// <summary>
        /// MultiSelect is off, so SelectedItems holds at most one row, and HideSelection is off so
        /// the choice stays visible when focus moves to the buttons.
        /// </summary>
        private void InitializeComponent()
        {
            this.documents = new ListView();
            this.buttons = new FlowLayoutPanel();
            this.ok = new Button();
            this.cancel = new Button();
            this.documents.Name = "documents";
            this.documents.Dock = DockStyle.Fill;
            this.documents.View = View.Details;
            this.documents.FullRowSelect = true;
            this.documents.MultiSelect = false;
            this.documents.HideSelection = false;
            this.documents.Columns.Add("Document", 160);
            this.documents.Columns.Add("Date", 90);
            this.documents.Columns.Add("Customer", 180);
            this.documents.DoubleClick += (s, e) => { if (SelectedDocumentId != 0) Controller.OnOk(); };
            this.ok.Name = "ok";
            this.ok.Text = "OK";
            this.ok.Click += (s, e) => { if (SelectedDocumentId != 0) Controller.OnOk(); };
            this.cancel.Name = "cancel";
            this.cancel.Text = "Cancel";
            this.cancel.Click += (s, e) => Controller.OnCancel();
            this.buttons.Dock = DockStyle.Bottom;
            this.buttons.AutoSize = true;
            this.buttons.FlowDirection = FlowDirection.RightToLeft;
            this.buttons.Controls.Add(this.cancel);
            this.buttons.Controls.Add(this.ok);
            this.Controls.Add(this.documents);
            this.Controls.Add(this.buttons);
            this.Size = new System.Drawing.Size(460, 300);
        }
    }
}
