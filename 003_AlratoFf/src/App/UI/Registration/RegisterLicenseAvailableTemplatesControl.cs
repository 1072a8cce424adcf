using System.Drawing;
using System.Windows.Forms;
using Alrato.Ff.App.Logic.Registration;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.App.UI.Shared;

namespace Alrato.Ff.App.UI.Registration
{
    /// <summary>
    /// Licence wizard page: the licences on offer, to choose one.
    /// </summary>
    public class RegisterLicenseAvailableTemplatesControl : ControlBase, IRegisterLicenseAvailableTemplatesView
    {
        private Label intro;
        private AvailableLicenseTemplatesControl templatesControl;

        public RegisterLicenseAvailableTemplatesControl()
        {
            InitializeComponent();
        }

        public AvailableLicenseTemplatesController List
        {
            get { return templatesControl.Controller; }
        }

        private void InitializeComponent()
        {
            this.intro = new Label();
            this.templatesControl = new AvailableLicenseTemplatesControl();
            this.SuspendLayout();
            this.intro.Dock = DockStyle.Top;
            this.intro.Text = "Choose the licence to order:";
            this.templatesControl.Dock = DockStyle.Fill;
            this.templatesControl.Name = "templatesControl";
            this.Controls.Add(this.templatesControl);
            this.Controls.Add(this.intro);
            this.Size = new Size(500, 300);
            this.Name = "RegisterLicenseAvailableTemplatesControl";
            this.ResumeLayout(false);
        }
    }
}
