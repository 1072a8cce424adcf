/*
 * Base document editor that builds its whole layout in InitializeComponent: tool strip,
 * information bar, a header row of choosers and fields, a body panel and the messages panel. The
 * controller pushes data in through the IVoucherView and IDocumentView members. User actions go
 * back to the controller: every tool, related-document item and plug-in action item passes its
 * Name as a key through OnToolClick. The number box and status list also report back, and the
 * settingStatus counter keeps SetStatus's own selection from being echoed. Derived editors run
 * after this constructor and extend it with AddTool, AddHeader, AddField and Bind.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Alrato.Data.Query;
using Alrato.Ff.App.Api;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Documents;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.App.UI.Settings;
using Alrato.Ff.App.UI.Shared;
using Alrato.Ff.Core.Entities;
using Alrato.WinForms.Editors;
using DocumentStatus = Alrato.Ff.Core.Entities.DocumentStatus;

namespace Alrato.Ff.App.UI.Documents
{
    /// <summary>
    /// Base of the document editors: the tools (navigation through the documents of its kind, go
    /// to a number, new, delete, copy, print, preview, PDF, e-mail, related documents and the
    /// plug-in actions), the status, the information bar, the customer and address choosers, the
    /// document's own fields (bound, saved when changed) and its messages. A kind of document gives
    /// its controller in CreateController and adds its tools (AddTool), fields (AddField with
    /// Bind), choosers (AddHeader) and its body (the items) to this.
    /// </summary>
    public class DocumentControl : BoundControlBase, IDocumentView
    {
        /// <summary>
        /// Protected so derived editors can add tools, header columns, fields and a body to the
        /// parts InitializeComponent creates.
        /// </summary>
        protected ToolStrip toolStrip;
        protected TableLayoutPanel header;
        protected TableLayoutPanel fields;
        protected Panel body;
        private WinfraQueryNavigator navigator;
        private TextBox number;
        private ComboBox status;
        private ToolStripDropDownButton related;
        private ToolStripDropDownButton actions;
        private Label infoBar;
        private CustomerChooserControl customerChooser;
        private AddressChooserControl addressChooser;
        private DocumentMessagesControl messages;
        private WinfraDateTimeEditor date;
        private WinfraTextEditor customerReference;
        private WinfraComboEditor language;
        private WinfraComboEditor documentLayout;
        /// <summary>
        /// Read by the layout-list lambda each time it runs, so SetDocumentLayoutType should come
        /// before LoadCompanyProfileRelatedLists for the filter to apply.
        /// </summary>
        private DocumentLayoutTypes layoutTypes;
        /// <summary>
        /// Counter rather than flag: above zero while SetStatus selects an item, so
        /// status_SelectedIndexChanged doesn't send that change back to the controller.
        /// </summary>
        private int settingStatus;

        public DocumentControl()
        {
            InitializeComponent();
        }

        public new DocumentController Controller
        {
            get { return (DocumentController) base.Controller; }
        }

        #region IVoucherView

        public void SetNavigator(IQueryNavigator navigator)
        {
            this.navigator.QueryNavigator = navigator;
        }

        public virtual void SetDataBinding(Voucher voucher)
        {
            SetEditingObject(voucher);
            // A voucher that isn't a Document empties the related list and disables its button.
            LoadRelatedDocuments(voucher as Document);
        }

        public void SetEnabled(bool enabled)
        {
            header.Enabled = enabled;
            body.Enabled = enabled;
            messages.Enabled = enabled;
            // NewObject stays enabled so a new document can still be made, and hosted controls
            // such as the navigator stay usable; the drop-down buttons are not hosts, so they
            // follow the flag.
            foreach (ToolStripItem tool in toolStrip.Items)
                if (tool.Name != "NewObject" && !(tool is ToolStripControlHost))
                    tool.Enabled = enabled;
        }

        public CustomerChooserController CustomerChooser
        {
            get { return customerChooser.Controller; }
        }

        VoucherController IVoucherView.Controller
        {
            get { return Controller; }
        }

        public void SetInfoBar(string encodedText)
        {
            // The text arrives HTML-encoded and is decoded for the label, e.g. "a &amp; b" shows
            // as "a & b"; null or empty hides the bar.
            infoBar.Text = encodedText == null ? string.Empty : System.Net.WebUtility.HtmlDecode(encodedText);
            infoBar.Visible = !string.IsNullOrEmpty(encodedText);
        }

        #endregion

        #region IDocumentView

        public DocumentMessagesController Messages
        {
            get { return messages.Controller; }
        }

        public AddressChooserController AddressChooser
        {
            get { return addressChooser.Controller; }
        }

        public void SetStatus(DocumentStatus status)
        {
            settingStatus++;
            // try/finally keeps the counter balanced even if selecting throws.
            try
            {
                // Compares with Equals against the boxed enum values; a status that isn't one of
                // the three choices leaves the selection unchanged.
                foreach (Choice choice in this.status.Items)
                    if (Equals(choice.Value, status))
                        this.status.SelectedItem = choice;
            }
            finally
            {
                settingStatus--;
            }
        }

        public void SetNumber(int? number)
        {
            this.number.Text = number == null ? string.Empty : number.Value.ToString();
        }

        /// <summary>
        /// A locked document is shown, not edited: its fields, choosers and body are read-only.
        /// </summary>
        public virtual void SetLocked(bool isLocked)
        {
            // Number and status stay usable on a locked document, and labels are skipped; editors
            // that derived kinds add to the field table are locked with the rest.
            foreach (Control field in fields.Controls)
                if (field != number && field != status && !(field is Label))
                    field.Enabled = !isLocked;
            customerChooser.Enabled = !isLocked;
            addressChooser.Enabled = !isLocked;
        }

        public virtual void LoadCountryRelatedLists(Country country)
        {
            LoadChoices(language, () => Session.CreateQuery("Select Language").Execute(), true);
        }

        public virtual void LoadCompanyProfileRelatedLists(CompanyProfile companyProfile)
        {
            // The lambda reads layoutTypes when it runs, not when it is created.
            LoadChoices(documentLayout, () => LayoutListController.GetLayouts(companyProfile, layoutTypes), true);
        }

        public bool ExportPdf(string suggestedFileName, out string fileName)
        {
            using (var dialog = new SaveFileDialog())
            {
                dialog.Filter = "PDF (*.pdf)|*.pdf";
                dialog.DefaultExt = "pdf";
                dialog.FileName = suggestedFileName + ".pdf";
                // Cancel returns false with a null fileName; ".pdf" is appended to the suggested
                // name, so it is passed without an extension.
                bool chosen = dialog.ShowDialog(this) == DialogResult.OK;
                fileName = chosen ? dialog.FileName : null;
                return chosen;
            }
        }

        public void SetDocumentLayoutType(DocumentLayoutTypes types)
        {
            layoutTypes = types;
        }

        public void RegisterAction(IAction action)
        {
            actions.DropDownItems.Add(CreateActionItem(action));
            // The actions button starts hidden and appears with the first registered action.
            actions.Visible = true;
        }

        /// <summary>
        /// The menu item of a plug-in action; a folder (Export, Import, Actions) holds the items
        /// of its children.
        /// </summary>
        private ToolStripMenuItem CreateActionItem(IAction action)
        {
            var tool = new ToolStripMenuItem(action.Caption, action.Icon);
            // This Name is the key OnToolClick passes to the controller, e.g. "Action_" plus the
            // action's Id.
            tool.Name = "Action_" + action.Id;
            foreach (IAction child in action.Children.All)
                tool.DropDownItems.Add(CreateActionItem(child));
            // Forwards clicks on this item's own children; clicks on top-level actions come
            // through the actions button's handler instead.
            tool.DropDownItemClicked += (s, e) => OnToolClick(e.ClickedItem.Name);
            return tool;
        }

        #endregion

        /// <summary>
        /// Adds a tool whose click goes to the controller by its key.
        /// </summary>
        protected ToolStripButton AddTool(string key, string caption)
        {
            var tool = new ToolStripButton(caption);
            tool.Name = key;
            // Inserting before the related button keeps tools in the order they were added and
            // always left of related and actions; related must already be on the strip for IndexOf
            // to find it.
            toolStrip.Items.Insert(toolStrip.Items.IndexOf(related), tool);
            return tool;
        }

        /// <summary>
        /// Adds a chooser (or another part) to the row of the header.
        /// </summary>
        protected void AddHeader(Control control)
        {
            control.Dock = DockStyle.Fill;
            // Adds a 25% column and makes the chooser take the field table's place while the table
            // moves one column right, so fields stay last. Example: fields alone in column 0; the
            // customer chooser gives customer 0, fields 1; then the address chooser gives customer
            // 0, address 1, fields 2.
            header.ColumnCount++;
            header.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
            header.Controls.Add(control, header.ColumnCount - 1, 0);
            header.Controls.SetChildIndex(fields, header.Controls.Count - 1);
            header.SetColumn(fields, header.ColumnCount - 1);
            header.SetColumn(control, header.ColumnCount - 2);
        }

        /// <summary>
        /// Virtual so a derived editor can handle a key itself before it reaches the controller.
        /// </summary>
        protected virtual void OnToolClick(string key)
        {
            Controller.OnToolClick(key);
        }

        private void LoadRelatedDocuments(Document document)
        {
            related.DropDownItems.Clear();
            if (document != null)
            {
                // Sources come first, then related documents not already listed, so a document in
                // both appears once; each item's key is "RelatedDocument_" plus its ID.
                var shown = new List<Document>();
                foreach (Document other in document.Sources)
                    shown.Add(other);
                foreach (Document other in document.RelatedDocuments)
                    if (!shown.Contains(other))
                        shown.Add(other);
                foreach (Document other in shown)
                    related.DropDownItems.Add(new ToolStripMenuItem(other.Name) { Name = "RelatedDocument_" + other.ID });
            }
            related.Enabled = related.DropDownItems.Count > 0;
        }

        private void number_KeyDown(object sender, KeyEventArgs e)
        {
            int value;
            // Only Enter with text that parses as an int jumps; other text is ignored, and
            // SuppressKeyPress keeps the Enter from reaching the box.
            if (e.KeyCode == Keys.Enter && int.TryParse(number.Text, out value))
            {
                Controller.GotoNumber(value);
                e.Handled = e.SuppressKeyPress = true;
            }
        }

        private void status_SelectedIndexChanged(object sender, EventArgs e)
        {
            var choice = status.SelectedItem as Choice;
            // Ignores selections made by SetStatus and a cleared selection.
            if (settingStatus == 0 && choice != null)
                Controller.SetStatus((DocumentStatus) choice.Value);
        }

        /// <summary>
        /// Runs in the constructor. Related and actions go on the strip before the first AddTool,
        /// which inserts before related. The strip's own click handler skips hosted controls and
        /// drop-down buttons, which forward their items' clicks themselves. Status offers only
        /// Draft, Sent and Cancelled. The tool strip is added last, so it docks outermost at the
        /// top, above the info bar and the header. The messages sit at the bottom and the body
        /// fills the rest.
        /// </summary>
        private void InitializeComponent()
        {
            this.toolStrip = new ToolStrip();
            this.navigator = new WinfraQueryNavigator();
            this.number = new TextBox();
            this.status = new ComboBox();
            this.related = new ToolStripDropDownButton("Related");
            this.actions = new ToolStripDropDownButton("Actions");
            this.infoBar = new Label();
            this.header = new TableLayoutPanel();
            this.fields = CreateFieldTable();
            this.body = new Panel();
            this.customerChooser = new CustomerChooserControl();
            this.addressChooser = new AddressChooserControl();
            this.messages = new DocumentMessagesControl();
            this.date = new WinfraDateTimeEditor();
            this.customerReference = new WinfraTextEditor();
            this.language = new WinfraComboEditor();
            this.documentLayout = new WinfraComboEditor();
            this.SuspendLayout();
            // Tools: navigation and number, then the document's keys, status, related, actions.
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.GripStyle = ToolStripGripStyle.Hidden;
            this.toolStrip.ItemClicked += (s, e) => { if (!(e.ClickedItem is ToolStripControlHost) && !(e.ClickedItem is ToolStripDropDownButton)) OnToolClick(e.ClickedItem.Name); };
            this.related.Name = "RelatedDocuments";
            this.related.DropDownItemClicked += (s, e) => OnToolClick(e.ClickedItem.Name);
            this.actions.Name = "Actions";
            this.actions.Visible = false;
            this.actions.DropDownItemClicked += (s, e) => OnToolClick(e.ClickedItem.Name);
            this.navigator.Name = "navigator";
            this.navigator.Size = new Size(110, 22);
            this.toolStrip.Items.Add(new ToolStripControlHost(this.navigator) { Name = "navigatorHost", AutoSize = false, Size = new Size(110, 22) });
            this.number.Name = "number";
            this.number.KeyDown += number_KeyDown;
            this.toolStrip.Items.Add(this.related);
            this.status.Name = "status";
            this.status.DropDownStyle = ComboBoxStyle.DropDownList;
            this.status.DisplayMember = "Name";
            foreach (DocumentStatus value in new[] { DocumentStatus.Draft, DocumentStatus.Sent, DocumentStatus.Cancelled })
                this.status.Items.Add(new Choice(value, Alrato.Data.Settings.GetEnumAlias(value)));
            this.status.SelectedIndexChanged += status_SelectedIndexChanged;
            this.toolStrip.Items.Add(this.actions);
            AddTool("NewObject", "New");
            AddTool("DeleteObject", "Delete");
            AddTool("CopyDocument", "Copy");
            this.toolStrip.Items.Insert(this.toolStrip.Items.IndexOf(this.related), new ToolStripSeparator());
            AddTool("PrintPreview", "Preview");
            AddTool("Print", "Print");
            AddTool("ExportToPdf", "PDF");
            AddTool("SendPdfEmail", "E-mail");
            this.toolStrip.Items.Insert(this.toolStrip.Items.IndexOf(this.related), new ToolStripSeparator());
            // The information bar (why the document is locked).
            this.infoBar.Name = "infoBar";
            this.infoBar.Dock = DockStyle.Top;
            this.infoBar.AutoSize = true;
            this.infoBar.Padding = new Padding(6);
            this.infoBar.BackColor = SystemColors.Info;
            this.infoBar.ForeColor = SystemColors.InfoText;
            this.infoBar.Visible = false;
            // Header: the customer, its address, then the document's fields.
            this.header.Name = "header";
            this.header.Dock = DockStyle.Top;
            this.header.Height = 300;
            this.header.RowCount = 1;
            this.header.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.header.ColumnCount = 1;
            this.header.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
            this.fields.Name = "fields";
            this.fields.Dock = DockStyle.Fill;
            this.fields.AutoSize = false;
            this.fields.AutoScroll = true;
            this.header.Controls.Add(this.fields, 0, 0);
            this.customerChooser.Name = "customerChooser";
            this.addressChooser.Name = "addressChooser";
            AddHeader(this.customerChooser);
            AddHeader(this.addressChooser);
            this.date.Name = "date";
            this.customerReference.Name = "customerReference";
            this.language.Name = "language";
            this.documentLayout.Name = "documentLayout";
            AddField(this.fields, "Number", this.number);
            AddField(this.fields, "Status", this.status);
            AddField(this.fields, "Date", this.date);
            AddField(this.fields, "Your reference", this.customerReference);
            AddField(this.fields, "Language", this.language);
            AddField(this.fields, "Layout", this.documentLayout);
            Bind(this.date, "Date");
            Bind(this.customerReference, "CustomerReference");
            Bind(this.language, "Language");
            Bind(this.documentLayout, "DocumentLayout");
            // Body (the items of a kind of document) over the messages.
            this.body.Name = "body";
            this.body.Dock = DockStyle.Fill;
            this.messages.Name = "messages";
            this.messages.Dock = DockStyle.Bottom;
            this.messages.Height = 170;
            this.Controls.Add(this.body);
            this.Controls.Add(this.messages);
            this.Controls.Add(this.header);
            this.Controls.Add(this.infoBar);
            this.Controls.Add(this.toolStrip);
            this.Size = new Size(1000, 700);
            this.ResumeLayout(false);
        }
    }
}
