using System.Drawing;
using System.Windows.Forms;
using Alrato.Ff.App.Logic.Registration;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.UI.Registration
{
    /// <summary>
    /// Registration page: name, address and contacts of the new company.
    /// </summary>
    public class RegisterCompanyProfileInfoControl : ControlBase, IRegisterCompanyProfileInfoView
    {
        private TextBox companyName;
        private TextBox organisationNumber;
        private TextBox address1;
        private TextBox address2;
        private TextBox postalCode;
        private TextBox city;
        private CountryComboBox country;
        private TextBox telephone;
        private TextBox email;

        public RegisterCompanyProfileInfoControl()
        {
            InitializeComponent();
        }

        public string CompanyName
        {
            get { return companyName.Text; }
            set { companyName.Text = value; }
        }

        public string OrganisationNumber
        {
            get { return organisationNumber.Text; }
            set { organisationNumber.Text = value; }
        }

        public string Address1
        {
            get { return address1.Text; }
            set { address1.Text = value; }
        }

        public string Address2
        {
            get { return address2.Text; }
            set { address2.Text = value; }
        }

        public string PostalCode
        {
            get { return postalCode.Text; }
            set { postalCode.Text = value; }
        }

        public string City
        {
            get { return city.Text; }
            set { city.Text = value; }
        }

        public Country Country
        {
            get { return country.Country; }
            set { country.Country = value; }
        }

        public string Telephone
        {
            get { return telephone.Text; }
            set { telephone.Text = value; }
        }

        public string Email
        {
            get { return email.Text; }
            set { email.Text = value; }
        }

        private void InitializeComponent()
        {
            this.companyName = new TextBox();
            this.organisationNumber = new TextBox();
            this.address1 = new TextBox();
            this.address2 = new TextBox();
            this.postalCode = new TextBox();
            this.city = new TextBox();
            this.country = new CountryComboBox();
            this.telephone = new TextBox();
            this.email = new TextBox();
            var table = CreateFieldTable();
            this.SuspendLayout();
            AddField(table, "Company name", this.companyName);
            AddField(table, "Address", this.address1);
            AddField(table, string.Empty, this.address2);
            AddField(table, "Postal code", this.postalCode);
            AddField(table, "City", this.city);
            AddField(table, "Country", this.country);
            AddField(table, "Telephone", this.telephone);
            AddField(table, "E-mail address", this.email);
            AddField(table, "Organisation number", this.organisationNumber);
            this.Controls.Add(table);
            this.Size = new Size(500, 300);
            this.Name = "RegisterCompanyProfileInfoControl";
            this.ResumeLayout(false);
        }
    }
}
