using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Alrato.Ff.App.UI.Shared
{
    /// <summary>
    /// What the online service offers or holds, one line each, to choose one; the first is chosen
    /// when the list is loaded.
    /// </summary>
    public abstract class AvailableChoicesControlBase<T> : ControlBase where T : class
    {
        private ListBox list;

        protected AvailableChoicesControlBase()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The line that shows the item.
        /// </summary>
        protected abstract string Format(T item);

        protected void LoadItems(IList<T> items)
        {
            list.BeginUpdate();
            list.Items.Clear();
            if (items != null)
                foreach (T item in items)
                    list.Items.Add(item);
            list.EndUpdate();
            SelectFirst();
        }

        protected T SelectedItem
        {
            get { return list.SelectedItem as T; }
        }

        public void SelectFirst()
        {
            if (list.Items.Count > 0)
                list.SelectedIndex = 0;
        }

        private void InitializeComponent()
        {
            this.list = new ListBox();
            this.SuspendLayout();
            this.list.Dock = DockStyle.Fill;
            this.list.IntegralHeight = false;
            this.list.FormattingEnabled = true;
            this.list.Format += (s, e) => e.Value = Format((T) e.ListItem);
            this.list.Name = "list";
            this.Controls.Add(this.list);
            this.Size = new Size(300, 150);
            this.ResumeLayout(false);
        }
    }
}
