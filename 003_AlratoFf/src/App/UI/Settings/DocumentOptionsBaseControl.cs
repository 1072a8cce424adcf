/*
 * Builds the options form of one document kind as a three-column table of label, editor and
 * optional button rows. The layout and e-mail template combos and the two multiline messages are
 * bound through BoundControlBase.Bind, so each change is saved at once, and a TemplateFunctionsBox
 * is attached to both messages. The controller fills the form through the view methods, and
 * subclasses can append rows with AddRow.
 */
using System;
using System.Windows.Forms;
using Alrato.Data.Entities;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Settings;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.Core.Entities;
using Alrato.WinForms.Editors;

namespace Alrato.Ff.App.UI.Settings
{
    /// <summary>
    /// Default options of one document kind: layout, e-mail template and the two message texts,
    /// into which the registered template functions can be inserted. The same control edits the
    /// company's options and a customer's (the controller's Customer); the kinds derive from it.
    /// </summary>
    public class DocumentOptionsBaseControl : BoundControlBase, IDocumentOptionsBaseView
    {
        protected TableLayoutPanel table;
        private WinfraComboEditor layout;
        private WinfraComboEditor emailTemplate;
        private WinfraTextEditor message1;
        private WinfraTextEditor message2;
        private TemplateFunctionsBox functions;
        private Button changeLayouts;
        private Button changeEmailTemplates;

        public DocumentOptionsBaseControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new DocumentOptionsBaseController(this);
        }

        public new DocumentOptionsBaseController Controller
        {
            get { return (DocumentOptionsBaseController) base.Controller; }
        }

        #endregion

        #region IDocumentOptionsBaseView

        public void SetDataBinding(DocumentOptionsBase documentOptions)
        {
            SetEditingObject(documentOptions);
        }

        public void RegisterTemplateFunction(string functionName, string caption)
        {
            functions.Register(functionName, caption);
        }

        public void LoadEmailTemplates(DataObjectCollection<EmailTemplate> emailTemplates)
        {
            // The lambda returns this same collection on every reload, and true puts an empty
            // first choice so the template can be left unset.
            LoadChoices(emailTemplate, () => emailTemplates, true);
        }

        public void LoadLayouts(CompanyProfile companyProfile, DocumentLayoutTypes includeTypes)
        {
            // Unlike the e-mail templates, this lambda calls GetLayouts again on each reload, so
            // layouts added elsewhere become choices.
            LoadChoices(layout, () => LayoutListController.GetLayouts(companyProfile, includeTypes), true);
        }

        #endregion

        /// <summary>
        /// Adds a row of label, editor and (optional) button to the table.
        /// </summary>
        protected void AddRow(string caption, Control editor, Control button)
        {
            // RowCount++ yields the old count, which is the new row's index: on an empty table the
            // row is 0 and RowCount becomes 1.
            int row = table.RowCount++;
            table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            table.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left }, 0, row);
            editor.Dock = DockStyle.Fill;
            table.Controls.Add(editor, 1, row);
            if (button != null)
                table.Controls.Add(button, 2, row);
        }

        /// <summary>
        /// Only the four editors are bound; the Function row is not bound, and the two buttons only
        /// call the controller.
        /// </summary>
        private void InitializeComponent()
        {
            this.table = new TableLayoutPanel();
            this.layout = new WinfraComboEditor();
            this.emailTemplate = new WinfraComboEditor();
            this.message1 = new WinfraTextEditor();
            this.message2 = new WinfraTextEditor();
            this.functions = new TemplateFunctionsBox();
            this.changeLayouts = new Button();
            this.changeEmailTemplates = new Button();
            this.SuspendLayout();
            //
            // table
            //
            this.table.Dock = DockStyle.Top;
            this.table.AutoSize = true;
            this.table.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.table.ColumnCount = 3;
            this.table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            this.table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            this.table.Padding = new Padding(6);
            //
            // editors
            //
            this.layout.Name = "layout";
            this.emailTemplate.Name = "emailTemplate";
            this.message1.Name = "message1";
            this.message1.Multiline = true;
            this.message1.Height = 60;
            this.message2.Name = "message2";
            this.message2.Multiline = true;
            this.message2.Height = 60;
            this.functions.Attach(message1);
            this.functions.Attach(message2);
            this.changeLayouts.Text = "Layouts...";
            this.changeLayouts.AutoSize = true;
            this.changeLayouts.Click += (s, e) => Controller.ChangeLayouts();
            this.changeEmailTemplates.Text = "E-mail templates...";
            this.changeEmailTemplates.AutoSize = true;
            this.changeEmailTemplates.Click += (s, e) => Controller.ChangeEmailTemplates();
            AddRow("Layout", layout, changeLayouts);
            AddRow("E-mail template", emailTemplate, changeEmailTemplates);
            AddRow("Message 1", message1, null);
            AddRow("Message 2", message2, null);
            AddRow("Function", functions, null);
            Bind(layout, "Layout");
            Bind(emailTemplate, "EmailTemplate");
            Bind(message1, "Message1");
            Bind(message2, "Message2");
            //
            // DocumentOptionsBaseControl
            //
            this.AutoScroll = true;
            this.Controls.Add(this.table);
            this.Size = new System.Drawing.Size(520, 320);
            this.ResumeLayout(false);
        }
    }
}
