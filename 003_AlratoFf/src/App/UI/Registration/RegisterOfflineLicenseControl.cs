using System.Drawing;
using System.Windows.Forms;
using Alrato.Ff.App.Logic.Registration;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.UI.Registration
{
    /// <summary>
    /// Registers a licence key received for the company, without the online service.
    /// </summary>
    public class RegisterOfflineLicenseControl : ControlBase, IRegisterOfflineLicenseView
    {
        private CountryComboBox country;
        private TextBox companyName;
        private TextBox postalCode;
        private TextBox organisationNumber;
        private TextBox licenseKey;

        public RegisterOfflineLicenseControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Country reads and writes the combo box's selection. The text properties pass Text
        /// through as typed, with no trimming or checking here.
        /// </summary>
        public Country Country
        {
            get { return country.Country; }
            set { country.Country = value; }
        }

        public string CompanyName
        {
            get { return companyName.Text; }
            set { companyName.Text = value; }
        }

        public string PostalCode
        {
            get { return postalCode.Text; }
            set { postalCode.Text = value; }
        }

        public string LicenseKey
        {
            get { return licenseKey.Text; }
            set { licenseKey.Text = value; }
        }

        public string OrganisationNumber
        {
            get { return organisationNumber.Text; }
            set { organisationNumber.Text = value; }
        }

        /// <summary>
        /// Rows appear in the order of the AddField calls. The intro is passed with no caption.
        /// </summary>
        private void InitializeComponent()
        {
            this.country = new CountryComboBox();
            this.companyName = new TextBox();
            this.postalCode = new TextBox();
            this.organisationNumber = new TextBox();
            this.licenseKey = new TextBox();
            var table = CreateFieldTable();
            this.SuspendLayout();
            var intro = new Label();
            intro.AutoSize = true;
            intro.MaximumSize = new Size(460, 0);
            intro.Text = "Enter the licence key with the company data it was issued for.";
            AddField(table, null, intro);
            AddField(table, "Company name", this.companyName);
            AddField(table, "Postal code", this.postalCode);
            AddField(table, "Country", this.country);
            AddField(table, "Organisation number", this.organisationNumber);
            AddField(table, "Licence key", this.licenseKey);
            this.Controls.Add(table);
            this.Size = new Size(500, 300);
            this.Name = "RegisterOfflineLicenseControl";
            this.ResumeLayout(false);
        }
    }
}
