/*
 * Edits a document's two message texts, bound to Message1 and Message2, and a template function
 * box attached to both editors. The DocumentMessagesController binds the document through
 * SetDataBinding, which also sets the lock state, and fills the function box through
 * RegisterTemplateFunction.
 */
using System;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Documents;
using Alrato.Ff.App.UI.Settings;
using Alrato.Ff.Core.Entities;
using Alrato.WinForms.Editors;

namespace Alrato.Ff.App.UI.Documents
{
    /// <summary>
    /// The two message texts of a document (printed above and below its lines), bound to the
    /// document and saved when left; the template functions the controller registers are inserted
    /// at the cursor.
    /// </summary>
    public class DocumentMessagesControl : BoundControlBase, IDocumentMessagesView
    {
        private TableLayoutPanel table;
        private TemplateFunctionsBox functions;
        private WinfraTextEditor message1;
        private WinfraTextEditor message2;

        public DocumentMessagesControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new DocumentMessagesController(this);
        }

        public new DocumentMessagesController Controller
        {
            get { return (DocumentMessagesController) base.Controller; }
        }

        #endregion

        #region IDocumentMessagesView

        public void SetDataBinding(Document document)
        {
            SetEditingObject(document);
            // No document counts as locked, so nothing can be typed while nothing is bound.
            SetLocked(document == null || document.IsLocked);
        }

        public void RegisterTemplateFunction(string functionName, string caption)
        {
            functions.Register(functionName, caption);
        }

        #endregion

        /// <summary>
        /// A locked document's texts are shown, not edited.
        /// </summary>
        public void SetLocked(bool locked)
        {
            // The function box is disabled too, so nothing can be inserted into a read-only text.
            message1.ReadOnly = message2.ReadOnly = locked;
            functions.Enabled = !locked;
        }

        private static WinfraTextEditor NewMessage(string name)
        {
            var editor = new WinfraTextEditor();
            editor.Name = name;
            editor.Multiline = true;
            editor.ScrollBars = ScrollBars.Vertical;
            editor.Height = 60;
            return editor;
        }

        /// <summary>
        /// Dock is reset after AddField, so it overrides any docking AddField gave the box.
        /// Attaching both editors lets the one box serve either text.
        /// </summary>
        private void InitializeComponent()
        {
            this.table = CreateFieldTable();
            this.functions = new TemplateFunctionsBox();
            this.message1 = NewMessage("message1");
            this.message2 = NewMessage("message2");
            AddField(table, "Message", message1);
            AddField(table, "Footer message", message2);
            AddField(table, "Function", functions);
            this.functions.Dock = DockStyle.None;
            this.functions.Attach(message1);
            this.functions.Attach(message2);
            Bind(message1, "Message1");
            Bind(message2, "Message2");
            this.Controls.Add(this.table);
            this.Size = new System.Drawing.Size(500, 180);
        }
    }
}
