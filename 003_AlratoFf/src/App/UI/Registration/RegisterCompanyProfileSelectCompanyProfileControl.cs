using System;
using System.Drawing;
using System.Windows.Forms;
using Alrato.Ff.App.Logic.Registration;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.App.UI.Shared;

namespace Alrato.Ff.App.UI.Registration
{
    /// <summary>
    /// Registration page: take a company the account registered before, or register a new one.
    /// </summary>
    public class RegisterCompanyProfileSelectCompanyProfileControl : ControlBase, IRegisterCompanyProfileSelectCompanyProfileView
    {
        private RadioButton existingRadio;
        private AvailableCompanyProfilesControl companyProfilesControl;
        private RadioButton newRadio;

        public RegisterCompanyProfileSelectCompanyProfileControl()
        {
            InitializeComponent();
        }

        public AvailableCompanyProfilesController List
        {
            get { return companyProfilesControl.Controller; }
        }

        public bool AddNewCompanyProfile
        {
            get { return newRadio.Checked; }
            set { newRadio.Checked = value; existingRadio.Checked = !value; }
        }

        public event EventHandler AddNewCompanyProfileChanged;

        private void newRadio_CheckedChanged(object sender, EventArgs e)
        {
            companyProfilesControl.Enabled = !newRadio.Checked;
            if (AddNewCompanyProfileChanged != null)
                AddNewCompanyProfileChanged(this, EventArgs.Empty);
        }

        private void InitializeComponent()
        {
            this.existingRadio = new RadioButton();
            this.companyProfilesControl = new AvailableCompanyProfilesControl();
            this.newRadio = new RadioButton();
            this.SuspendLayout();
            this.existingRadio.Text = "Use a company registered before:";
            this.existingRadio.Dock = DockStyle.Top;
            this.existingRadio.Checked = true;
            this.companyProfilesControl.Dock = DockStyle.Fill;
            this.companyProfilesControl.Name = "companyProfilesControl";
            this.newRadio.Text = "Register a new company";
            this.newRadio.Dock = DockStyle.Bottom;
            this.newRadio.CheckedChanged += new EventHandler(this.newRadio_CheckedChanged);
            this.Controls.Add(this.companyProfilesControl);
            this.Controls.Add(this.existingRadio);
            this.Controls.Add(this.newRadio);
            this.Size = new Size(500, 300);
            this.Name = "RegisterCompanyProfileSelectCompanyProfileControl";
            this.ResumeLayout(false);
        }
    }
}
