using System.Drawing;
using System.Windows.Forms;
using Alrato.Ff.App.Logic.Registration;

namespace Alrato.Ff.App.UI.Registration
{
    /// <summary>
    /// First page of the company registration wizard.
    /// </summary>
    public class RegisterCompanyProfileWelcomeControl : ControlBase, IRegisterCompanyProfileWelcomeView
    {
        private Label text;

        public RegisterCompanyProfileWelcomeControl()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.text = new Label();
            this.SuspendLayout();
            this.text.Dock = DockStyle.Fill;
            this.text.Text = "Welcome!\n\nTo start, register your company. You sign in to the online service with your e-mail "
                + "address (a new address gets a new account and its password by e-mail), then choose a company registered "
                + "before or enter the name and address of a new one.\n\nClick Next to go on.";
            this.Controls.Add(this.text);
            this.Size = new Size(500, 300);
            this.Name = "RegisterCompanyProfileWelcomeControl";
            this.ResumeLayout(false);
        }
    }
}
