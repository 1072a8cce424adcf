using System.Drawing;
using System.Windows.Forms;
using Alrato.Ff.App.Logic.Registration;

namespace Alrato.Ff.App.UI.Registration
{
    /// <summary>
    /// Sign-in page: the e-mail address, and in the second step the password the online service
    /// has sent to it.
    /// </summary>
    public class UserAccountLoginControl : ControlBase, IUserAccountLoginView
    {
        private Label intro;
        private TextBox email;
        private Label passwordInfo;
        private TextBox password;
        private Label passwordCaption;
        private bool step2;

        public UserAccountLoginControl()
        {
            InitializeComponent();
            // Starts in step 1. The setter hides the password row, which InitializeComponent
            // leaves visible.
            Step2 = false;
        }

        public string Email
        {
            get { return email.Text; }
            set { email.Text = value; }
        }

        public string Password
        {
            get { return password.Text; }
            set { password.Text = value; }
        }

        /// <summary>
        /// Step 2 locks the e-mail address so the password is entered for the address it was sent
        /// to. Setting false hides the password row again.
        /// </summary>
        public bool Step2
        {
            get { return step2; }
            set
            {
                step2 = value;
                email.ReadOnly = value;
                passwordInfo.Visible = passwordCaption.Visible = password.Visible = value;
                if (value)
                    password.Focus();
            }
        }

        private void InitializeComponent()
        {
            this.intro = new Label();
            this.email = new TextBox();
            this.passwordInfo = new Label();
            this.password = new TextBox();
            var table = CreateFieldTable();
            this.SuspendLayout();
            this.intro.AutoSize = true;
            this.intro.MaximumSize = new Size(460, 0);
            this.intro.Text = "Enter your e-mail address. A new address gets an account with the online service, "
                + "an address registered before signs in with its password.";
            this.email.Name = "email";
            this.passwordInfo.AutoSize = true;
            this.passwordInfo.MaximumSize = new Size(460, 0);
            this.passwordInfo.Text = "This address is registered. Its password has been sent to it by e-mail: please enter it.";
            this.password.Name = "password";
            this.password.UseSystemPasswordChar = true;
            AddField(table, null, this.intro);
            AddField(table, "E-mail address", this.email);
            AddField(table, null, this.passwordInfo);
            this.passwordCaption = AddField(table, "Password", this.password);
            this.Controls.Add(table);
            this.Size = new Size(500, 300);
            this.Name = "UserAccountLoginControl";
            this.ResumeLayout(false);
        }
    }
}
