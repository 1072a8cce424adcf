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
                return form != null ? form.Controller : ControlControllerBase.DefaultFormController.Value;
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

        protected override void Dispose(bool disposing)
        {
            if (disposing && controller != null)
                controller.Dispose();
            base.Dispose(disposing);
        }
    }
}
