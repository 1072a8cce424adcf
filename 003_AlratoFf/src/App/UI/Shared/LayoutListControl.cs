/*
 * Shows document layouts in a list box by name, for a LayoutListController. A selection change
 * made by the user goes straight to OnActivate and a double click on a layout to OnDoubleClick.
 * LoadList and SelectLayout instead compare the list's selection with Controller.Selected and call
 * OnActivate only when the two differ. During LoadList's refill the loading flag keeps the list
 * box's own selection events away from the controller.
 */
using System;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.Core.Entities;
using DataObjects.NET;

namespace Alrato.Ff.App.UI.Shared
{
    /// <summary>
    /// The document layouts of the company profile; choosing one activates it, a double click
    /// opens it.
    /// </summary>
    public class LayoutListControl : ControlBase, ILayoutListView
    {
        private ListBox lstLayouts;

        /// <summary>
        /// Set while the list is filled, so the selection kept there is not taken for a choice.
        /// </summary>
        private bool loading;

        public LayoutListControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new LayoutListController(this);
        }

        public new LayoutListController Controller
        {
            get { return (LayoutListController) base.Controller; }
        }

        #endregion

        #region ILayoutListView Members

        public void LoadList(QueryResult queryResult)
        {
            // Taken before Clear, which drops the selection.
            var selected = lstLayouts.SelectedItem as DocumentLayout;
            loading = true;
            try
            {
                lstLayouts.Items.Clear();
                // The foreach casts every query result to DocumentLayout, so a result of any other
                // type throws here.
                foreach (DocumentLayout layout in queryResult)
                    lstLayouts.Items.Add(layout);
                // The old layout is selected again only if it is still among the results.
                if (selected != null && lstLayouts.Items.Contains(selected))
                    lstLayouts.SelectedItem = selected;
            }
            finally
            {
                loading = false;
            }
            // A layout that is gone from the list is no longer the one edited.
            if (lstLayouts.SelectedItem != Controller.Selected)
                Controller.OnActivate(lstLayouts.SelectedItem as DocumentLayout);
        }

        public void SelectLayout(DocumentLayout layout)
        {
            // Outside loading, a change of index reaches OnActivate through SelectedIndexChanged;
            // the check after it calls OnActivate only if the list's selection and
            // Controller.Selected still differ.
            lstLayouts.SelectedItem = layout;
            if (lstLayouts.SelectedItem != Controller.Selected)
                Controller.OnActivate(lstLayouts.SelectedItem as DocumentLayout);
        }

        #endregion

        private void lstLayouts_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!loading)
                Controller.OnActivate(lstLayouts.SelectedItem as DocumentLayout);
        }

        private void lstLayouts_DoubleClick(object sender, EventArgs e)
        {
            var layout = lstLayouts.SelectedItem as DocumentLayout;
            if (layout != null)
                Controller.OnDoubleClick(layout);
        }

        private void lstLayouts_Format(object sender, ListControlConvertEventArgs e)
        {
            var layout = e.ListItem as DocumentLayout;
            // Items that are not layouts keep the list box's default text.
            if (layout != null)
                e.Value = layout.Name;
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
            this.lstLayouts = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // lstLayouts
            // 
            this.lstLayouts.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstLayouts.FormattingEnabled = true;
            this.lstLayouts.IntegralHeight = false;
            this.lstLayouts.Name = "lstLayouts";
            this.lstLayouts.Format += new System.Windows.Forms.ListControlConvertEventHandler(this.lstLayouts_Format);
            this.lstLayouts.SelectedIndexChanged += new System.EventHandler(this.lstLayouts_SelectedIndexChanged);
            this.lstLayouts.DoubleClick += new System.EventHandler(this.lstLayouts_DoubleClick);
            // 
            // LayoutListControl
            // 
            this.Controls.Add(this.lstLayouts);
            this.Name = "LayoutListControl";
            this.Size = new System.Drawing.Size(200, 300);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
