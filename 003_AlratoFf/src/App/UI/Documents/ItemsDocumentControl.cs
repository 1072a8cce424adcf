using System.Windows.Forms;
using Alrato.Ff.App.Logic.Documents;

namespace Alrato.Ff.App.UI.Documents
{
    /// <summary>
    /// Base of the editors of documents with lines: the item grid of its kind (CreateItemsView) in
    /// the body, and the tool that appends the lines of another draft of the customer.
    /// </summary>
    public class ItemsDocumentControl : DocumentControl, IItemsDocumentView
    {
        protected ItemsControl items;

        public ItemsDocumentControl()
        {
            InitializeComponent();
        }

        public ItemsController Items
        {
            get { return items.Controller; }
        }

        /// <summary>
        /// The item grid of the kind of document.
        /// </summary>
        protected virtual ItemsControl CreateItemsView()
        {
            return new ItemsControl();
        }

        private void InitializeComponent()
        {
            AddTool("AppendItemsToDocument", "Append items");
            this.items = CreateItemsView();
            this.items.Name = "items";
            this.items.Dock = DockStyle.Fill;
            this.body.Controls.Add(this.items);
        }
    }
}
