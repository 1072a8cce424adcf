/*
 * Frame of a wizard whose controller is built by reflection from the type given to the
 * constructor, with this control as its only argument. Page views added as children of this
 * control are moved, hidden, into the page panel. ShowView then shows one of them and hides the
 * rest. Clicks on Back, Next, Finish and Cancel go to the WizardController, and it sets the
 * buttons' text and enabled state and the form's default button through IWizardView.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;

namespace Alrato.Ff.App.UI
{
    /// <summary>
    /// The frame of a wizard: the page its controller shows and the Back, Next, Finish and Cancel
    /// buttons. The controller is made from the WizardController type the window was asked for.
    /// </summary>
    public class WizardControl : ControlBase, IWizardView
    {
        /// <summary>
        /// Must name a ControlControllerBase subclass with a constructor taking this view; the
        /// Controller property also requires it to be a WizardController.
        /// </summary>
        private readonly Type controllerType;
        private Panel pagePanel;
        private Button backButton;
        private Button nextButton;
        private Button finishButton;
        private Button cancelButton;

        public WizardControl(Type controllerType)
        {
            this.controllerType = controllerType;
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            // Activator throws MissingMethodException when the type has no constructor that
            // matches.
            return (ControlControllerBase) Activator.CreateInstance(controllerType, this);
        }

        public new WizardController Controller
        {
            get { return (WizardController) base.Controller; }
        }

        #endregion

        #region IWizardView

        /// <summary>
        /// Adds the page only if it is not yet in the page panel, then hides every other child so
        /// that exactly this page is visible.
        /// </summary>
        public void ShowView(IControlView view)
        {
            Control page = (Control) view;
            page.Dock = DockStyle.Fill;
            if (page.Parent != pagePanel)
                pagePanel.Controls.Add(page);
            foreach (Control other in pagePanel.Controls)
                if (other != page)
                    other.Visible = false;
            page.Visible = true;
        }

        public void MakeNextDefault()
        {
            MakeDefault(nextButton);
        }

        public void MakeBackDefault()
        {
            MakeDefault(backButton);
        }

        public void MakeCancelDefault()
        {
            MakeDefault(cancelButton);
        }

        public void MakeFinishDefault()
        {
            MakeDefault(finishButton);
        }

        public void SetBack(string text, bool enabled)
        {
            SetButton(backButton, text, enabled);
        }

        public void SetNext(string text, bool enabled)
        {
            SetButton(nextButton, text, enabled);
        }

        public void SetFinish(string text, bool enabled)
        {
            SetButton(finishButton, text, enabled);
        }

        public void SetCancel(string text, bool enabled)
        {
            SetButton(cancelButton, text, enabled);
        }

        #endregion

        private static void SetButton(Button button, string text, bool enabled)
        {
            button.Text = text;
            button.Enabled = enabled;
        }

        /// <summary>
        /// Does nothing before the control is on a form. Otherwise Enter clicks this button.
        /// </summary>
        private void MakeDefault(Button button)
        {
            Form form = FindForm();
            if (form != null)
                form.AcceptButton = button;
        }

        /// <summary>
        /// The controller makes its pages as children of this control: they wait hidden among the
        /// pages until it shows them.
        /// </summary>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            // Only controls that implement IControlView are moved. Adding one to the page panel
            // takes it out of this control's own children. The page panel and the button row are
            // not views, so they stay.
            if (e.Control is IControlView)
            {
                e.Control.Visible = false;
                e.Control.Dock = DockStyle.Fill;
                pagePanel.Controls.Add(e.Control);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // At load Next is the default when enabled, and otherwise Finish.
            MakeDefault(nextButton.Enabled ? nextButton : finishButton);
        }

        /// <summary>
        /// A page the caller chose before the window opened (the licence wizard's key page) stays: the
        /// controller's load, which chooses the first page, runs only when no page has been chosen yet.
        /// </summary>
        protected override void LoadController(EventArgs e)
        {
            if (Controller.CurrentView == null)
                base.LoadController(e);
        }

        /// <summary>
        /// The right-to-left flow puts Cancel at the far right, then Finish, Next and Back. The
        /// click handlers read Controller only when clicked, since no controller exists yet when
        /// this runs.
        /// </summary>
        private void InitializeComponent()
        {
            this.pagePanel = new Panel();
            this.backButton = new Button();
            this.nextButton = new Button();
            this.finishButton = new Button();
            this.cancelButton = new Button();
            var buttons = new FlowLayoutPanel();
            this.SuspendLayout();

            this.pagePanel.Dock = DockStyle.Fill;
            this.pagePanel.Padding = new Padding(10);
            this.pagePanel.Name = "pagePanel";
            this.backButton.Name = "back";
            this.backButton.Click += delegate { Controller.OnBackClicked(); };
            this.nextButton.Name = "next";
            this.nextButton.Click += delegate { Controller.OnNextClicked(); };
            this.finishButton.Name = "finish";
            this.finishButton.Click += delegate { Controller.OnFinishClicked(); };
            this.cancelButton.Name = "cancel";
            this.cancelButton.Click += delegate { Controller.OnCancelClicked(); };

            buttons.Dock = DockStyle.Bottom;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Height = 40;
            buttons.Padding = new Padding(6);
            buttons.Controls.Add(this.cancelButton);
            buttons.Controls.Add(this.finishButton);
            buttons.Controls.Add(this.nextButton);
            buttons.Controls.Add(this.backButton);

            this.Controls.Add(this.pagePanel);
            this.Controls.Add(buttons);
            this.Size = new Size(600, 440);
            this.Name = "WizardControl";
            this.ResumeLayout(false);
        }
    }
}
