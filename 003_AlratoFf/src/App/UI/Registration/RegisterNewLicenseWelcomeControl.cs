using System.Drawing;
using System.Windows.Forms;
using Alrato.Ff.App.Logic.Registration;

namespace Alrato.Ff.App.UI.Registration
{
    /// <summary>
    /// First page of the licence wizard.
    /// </summary>
    public class RegisterNewLicenseWelcomeControl : ControlBase, IRegisterNewLicenseWelcomeView
    {
        private Label text;

        public RegisterNewLicenseWelcomeControl()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.text = new Label();
            this.SuspendLayout();
            this.text.Dock = DockStyle.Fill;
            this.text.Text = "This wizard orders a licence for your company from the online service: you choose a licence, "
                + "enter the billing address and confirm the order.\n\nClick Next to go on.";
            this.Controls.Add(this.text);
            this.Size = new Size(500, 300);
            this.Name = "RegisterNewLicenseWelcomeControl";
            this.ResumeLayout(false);
        }
    }
}
