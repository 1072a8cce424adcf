using System.Drawing;
using System.Windows.Forms;
using Alrato.Ff.App.Logic.Registration;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.App.UI.Shared;

namespace Alrato.Ff.App.UI.Registration
{
    /// <summary>
    /// Registration page: sign in with an account used on this computer before, or with another
    /// e-mail address.
    /// </summary>
    public class RegisterCompanyProfileSelectAccountControl : ControlBase, IRegisterCompanyProfileSelectAccountView
    {
        private RadioButton existingRadio;
        private UserAccountsControl userAccountsControl;
        private RadioButton newRadio;

        public RegisterCompanyProfileSelectAccountControl()
        {
            InitializeComponent();
        }

        public UserAccountsController List
        {
            get { return userAccountsControl.Controller; }
        }

        public bool AddNewAccount
        {
            get { return newRadio.Checked; }
            set { newRadio.Checked = value; existingRadio.Checked = !value; }
        }

        private void InitializeComponent()
        {
            this.existingRadio = new RadioButton();
            this.userAccountsControl = new UserAccountsControl();
            this.newRadio = new RadioButton();
            this.SuspendLayout();
            this.existingRadio.Text = "Sign in with this account:";
            this.existingRadio.Dock = DockStyle.Top;
            this.existingRadio.Checked = true;
            this.userAccountsControl.Dock = DockStyle.Fill;
            this.userAccountsControl.Name = "userAccountsControl";
            this.newRadio.Text = "Sign in with another e-mail address";
            this.newRadio.Dock = DockStyle.Bottom;
            this.Controls.Add(this.userAccountsControl);
            this.Controls.Add(this.existingRadio);
            this.Controls.Add(this.newRadio);
            this.Size = new Size(500, 300);
            this.Name = "RegisterCompanyProfileSelectAccountControl";
            this.ResumeLayout(false);
        }
    }
}
