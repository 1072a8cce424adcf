/*
 * Hosts one control view in a window. The constructor has the boot strapper build the view and
 * makes a FormControllerBase for this window, giving it the shell's controller when a shell
 * exists. It then docks the view to fill the client area. The window's load, shown, closing and
 * closed events each reach that controller after the base Form handling, and disposing the window
 * disposes the controller.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;

namespace Alrato.Ff.App.UI
{
    /// <summary>
    /// The window of a control view (dialogs and wizards, BootStrapper.CreateViewInWindow): makes the
    /// view of the given type through the boot strapper, with the given arguments, and fills itself
    /// with it. Its controller belongs to the shell, when there is one.
    /// </summary>
    public class ControlForm : Form, IControlFormView
    {
        private readonly Control control;
        private readonly FormControllerBase controller;
        private bool fixedSize;

        public ControlForm(IBootStrapper bootStrapper, Type viewType, params object[] args)
        {
            // The boot strapper must return an object that is both an IControlView and a Control;
            // this cast and the one below throw otherwise.
            IControlView view = (IControlView) bootStrapper.CreateView(viewType, args);
            // Without a shell, null is passed in place of the shell's controller.
            controller = new FormControllerBase(this, bootStrapper.Shell != null ? bootStrapper.Shell.Controller : null);
            control = (Control) view;
            // InitializeComponent reads control, so control has to be assigned before this call.
            InitializeComponent();
            // Windows start fixed-size: a FixedDialog border with no minimize or maximize box.
            FixedSize = true;
        }

        #region IControlFormView

        public IControlView Control
        {
            get { return (IControlView) control; }
        }

        public FormControllerBase Controller
        {
            get { return controller; }
        }

        ControllerBase IView.Controller
        {
            get { return controller; }
        }

        /// <summary>
        /// A fixed-size window can't be resized, minimized or maximized.
        /// </summary>
        public bool FixedSize
        {
            get { return fixedSize; }
            // Both directions rewrite all three properties, so setting false restores a Sizable
            // border with both boxes.
            set
            {
                fixedSize = value;
                FormBorderStyle = value ? FormBorderStyle.FixedDialog : FormBorderStyle.Sizable;
                MaximizeBox = !value;
                MinimizeBox = !value;
            }
        }

        #endregion

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The controller hears each window event only after the base Form has raised it to any
            // other handlers.
            controller.OnFormLoad();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            controller.OnFormShown();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // Runs after the base has raised FormClosing, so the controller sees e as other
            // handlers left it and can still set e.Cancel.
            controller.OnFormClosing(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            controller.OnFormClosed();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                controller.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sizes the window to the view but never below 200 by 100: a view of 150 by 80 gives a 200
        /// by 100 client area, one of 640 by 460 keeps 640 by 460.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.control.Dock = DockStyle.Fill;
            this.ClientSize = new Size(Math.Max(this.control.Width, 200), Math.Max(this.control.Height, 100));
            this.Controls.Add(this.control);
            this.StartPosition = FormStartPosition.CenterParent;
            this.ShowInTaskbar = false;
            this.Name = "ControlForm";
            this.ResumeLayout(false);
        }
    }
}
