using System;
using System.ComponentModel;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.WinForms;
using Infragistics.Win.Misc;

namespace Alrato.Ff.App.UI
{
    /// <summary>
    /// Base of the program's control views: a WinfraUserControl that makes its controller in
    /// CreateController and hands the load and visibility changes on to it.
    /// </summary>
    public class ControlBase : WinfraUserControl, IControlView
    {
        private ControlControllerBase controller;

        /// <summary>
        /// Made once, on first use of Controller; a view without logic returns null.
        /// </summary>
        protected virtual ControlControllerBase CreateController()
        {
            return null;
        }

        public ControlControllerBase Controller
        {
            get { return controller ?? (controller = CreateController()); }
        }

        ControllerBase IView.Controller
        {
            get { return Controller; }
        }

        /// <summary>
        /// The controller of the window that hosts this control, or the default one of this
        /// thread while the control is not yet placed on a window.
        /// </summary>
        public FormControllerBase FormController
        {
            get
            {
                var form = FindForm() as IFormView;
                return form != null ? form.Controller : ControlControllerBase.DefaultFormController.CurrentOrDefault;
            }
        }

        /// <summary>
        /// Switches the binding of the controls to the edited object on and off.
        /// </summary>
        public bool EnableBindingManager { get; set; } = true;

        public override void Save()
        {
            if (EnableBindingManager)
                base.Save();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (Controller != null && !DesignMode)
                LoadController(e);
        }

        /// <summary>
        /// Hands the load of the view on to its controller.
        /// </summary>
        protected virtual void LoadController(EventArgs e)
        {
            Controller.OnLoad(e);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (controller != null)
                controller.OnVisibleChanged(e);
        }

        /// <summary>
        /// Keeps one group of the list open: when sender is about to expand, the others collapse.
        /// </summary>
        protected void CollapseOtherGroups(object sender, CancelEventArgs e, params UltraExpandableGroupBox[] groups)
        {
            var group = sender as UltraExpandableGroupBox;
            if (group == null || group.Expanded || e.Cancel)
                return;
            foreach (UltraExpandableGroupBox other in groups)
                if (other != group)
                    other.Expanded = false;
        }

        /// <summary>
        /// A table of fields (caption and editor per row) at the top of the control; see AddField.
        /// </summary>
        protected static TableLayoutPanel CreateFieldTable()
        {
            var table = new TableLayoutPanel();
            table.Dock = DockStyle.Top;
            table.AutoSize = true;
            table.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            table.Padding = new Padding(6);
            table.ColumnCount = 2;
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            return table;
        }

        /// <summary>
        /// Adds a row to a field table: the caption and the editor beside it, or without a caption
        /// the editor over the whole row; gives the caption's label.
        /// </summary>
        protected static Label AddField(TableLayoutPanel table, string caption, Control editor)
        {
            int row = table.RowCount++;
            table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            editor.Dock = DockStyle.Fill;
            if (caption == null)
            {
                table.Controls.Add(editor, 0, row);
                table.SetColumnSpan(editor, 2);
                return null;
            }
            var label = new Label();
            label.Text = caption;
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Left;
            table.Controls.Add(label, 0, row);
            table.Controls.Add(editor, 1, row);
            return label;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && controller != null)
                controller.Dispose();
            base.Dispose(disposing);
        }
    }
}
