/*
 * A list box of terms objects shown by Name, with New and Delete tool buttons. Subclasses receive
 * the tool key, selection changes and double clicks through the three abstract methods, and they
 * fill and select the list through LoadTerms and SelectTerms. Delete starts disabled until
 * SetAllowDelete enables it.
 */
using System.Collections;
using System.Windows.Forms;
using Alrato.Data;

namespace Alrato.Ff.App.UI.Shared
{
    /// <summary>
    /// The company's terms of one kind by name, with New and Delete; the kinds differ only in the
    /// controller they report to.
    /// </summary>
    public abstract class TermsListControlBase<T> : ControlBase where T : class
    {
        private ToolStrip toolStrip;
        private ToolStripButton newButton;
        private ToolStripButton deleteButton;
        private ListBox list;

        protected TermsListControlBase()
        {
            InitializeComponent();
        }

        protected abstract void OnToolClick(string key);

        protected abstract void OnActivate(T terms);

        protected abstract void OnDoubleClick(T terms);

        /// <summary>
        /// Replaces the items while keeping the old selection, but only if an equal object is among
        /// the new items; each item has to be a T, or the foreach cast throws.
        /// </summary>
        protected void LoadTerms(IEnumerable terms)
        {
            object selected = list.SelectedItem;
            list.BeginUpdate();
            list.Items.Clear();
            foreach (T item in terms)
                list.Items.Add(item);
            list.EndUpdate();
            if (selected != null && list.Items.Contains(selected))
                list.SelectedItem = selected;
            // Clearing the items changes no selection event, so a deleted choice is let go here.
            if (list.SelectedItem != selected)
                OnActivate(list.SelectedItem as T);
        }

        /// <summary>
        /// Changing the selection raises SelectedIndexChanged, so subclasses hear of it through
        /// OnActivate.
        /// </summary>
        protected void SelectTerms(T terms)
        {
            list.SelectedItem = terms;
        }

        public void SetAllowDelete(bool allowDelete)
        {
            deleteButton.Enabled = allowDelete;
        }

        /// <summary>
        /// Names changed in the editor show at once.
        /// </summary>
        protected override void DataObject_AfterChanges(BatchEventsArgs e)
        {
            base.DataObject_AfterChanges(e);
            // Setting DisplayMember to empty and then back makes the list box read each item's
            // Name again.
            list.DisplayMember = string.Empty;
            list.DisplayMember = "Name";
        }

        private void InitializeComponent()
        {
            this.toolStrip = new ToolStrip();
            this.newButton = new ToolStripButton();
            this.deleteButton = new ToolStripButton();
            this.list = new ListBox();
            this.SuspendLayout();
            this.newButton.Name = "New";
            this.newButton.Text = "New";
            this.deleteButton.Name = "Delete";
            this.deleteButton.Text = "Delete";
            this.deleteButton.Enabled = false;
            this.toolStrip.GripStyle = ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new ToolStripItem[] { this.newButton, this.deleteButton });
            this.toolStrip.ItemClicked += (s, e) => OnToolClick(e.ClickedItem.Name);
            this.list.Name = "list";
            this.list.Dock = DockStyle.Fill;
            this.list.IntegralHeight = false;
            this.list.DisplayMember = "Name";
            this.list.SelectedIndexChanged += (s, e) => OnActivate(list.SelectedItem as T);
            this.list.DoubleClick += (s, e) => OnDoubleClick(list.SelectedItem as T);
            this.Controls.Add(this.list);
            this.Controls.Add(this.toolStrip);
            this.Size = new System.Drawing.Size(200, 250);
            this.ResumeLayout(false);
        }
    }
}
