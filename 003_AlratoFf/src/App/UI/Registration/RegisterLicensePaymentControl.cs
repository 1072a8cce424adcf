using System;
using System.Drawing;
using System.Windows.Forms;
using Alrato.Ff.App.Logic.Registration;

namespace Alrato.Ff.App.UI.Registration
{
    /// <summary>
    /// Licence wizard page: the billing address and, for payment by direct debit, the bank account.
    /// </summary>
    public class RegisterLicensePaymentControl : ControlBase, IRegisterLicensePaymentView
    {
        private TextBox billingSalutation;
        private TextBox billingCompany;
        private TextBox billingName;
        private TextBox billingAddress1;
        private TextBox billingAddress2;
        private TextBox billingPostalCode;
        private TextBox billingCity;
        private TextBox vatNumber;
        private TextBox accountHolder;
        private TextBox accountNumber;
        private TextBox bankCode;
        private TextBox bankName;
        private CheckBox useDirectDebit;

        public RegisterLicensePaymentControl()
        {
            InitializeComponent();
            UpdateBankFields();
        }

        public string BillingSalutation
        {
            get { return billingSalutation.Text; }
            set { billingSalutation.Text = value; }
        }

        public string BillingCompany
        {
            get { return billingCompany.Text; }
            set { billingCompany.Text = value; }
        }

        public string BillingName
        {
            get { return billingName.Text; }
            set { billingName.Text = value; }
        }

        public string BillingAddress1
        {
            get { return billingAddress1.Text; }
            set { billingAddress1.Text = value; }
        }

        public string BillingAddress2
        {
            get { return billingAddress2.Text; }
            set { billingAddress2.Text = value; }
        }

        public string BillingPostalCode
        {
            get { return billingPostalCode.Text; }
            set { billingPostalCode.Text = value; }
        }

        public string BillingCity
        {
            get { return billingCity.Text; }
            set { billingCity.Text = value; }
        }

        public string VatNumber
        {
            get { return vatNumber.Text; }
            set { vatNumber.Text = value; }
        }

        public string AccountHolder
        {
            get { return accountHolder.Text; }
            set { accountHolder.Text = value; }
        }

        public string AccountNumber
        {
            get { return accountNumber.Text; }
            set { accountNumber.Text = value; }
        }

        public string BankCode
        {
            get { return bankCode.Text; }
            set { bankCode.Text = value; }
        }

        public string BankName
        {
            get { return bankName.Text; }
            set { bankName.Text = value; }
        }

        public bool UseDirectDebit
        {
            get { return useDirectDebit.Checked; }
            set { useDirectDebit.Checked = value; }
        }

        private void UpdateBankFields()
        {
            accountHolder.Enabled = accountNumber.Enabled = bankCode.Enabled = bankName.Enabled = useDirectDebit.Checked;
        }

        private void InitializeComponent()
        {
            this.billingSalutation = new TextBox();
            this.billingCompany = new TextBox();
            this.billingName = new TextBox();
            this.billingAddress1 = new TextBox();
            this.billingAddress2 = new TextBox();
            this.billingPostalCode = new TextBox();
            this.billingCity = new TextBox();
            this.vatNumber = new TextBox();
            this.accountHolder = new TextBox();
            this.accountNumber = new TextBox();
            this.bankCode = new TextBox();
            this.bankName = new TextBox();
            this.useDirectDebit = new CheckBox();
            var table = CreateFieldTable();
            this.SuspendLayout();
            this.useDirectDebit.Text = "Pay by direct debit from this account:";
            this.useDirectDebit.CheckedChanged += delegate { UpdateBankFields(); };
            AddField(table, "Salutation", this.billingSalutation);
            AddField(table, "Company", this.billingCompany);
            AddField(table, "Name", this.billingName);
            AddField(table, "Address", this.billingAddress1);
            AddField(table, string.Empty, this.billingAddress2);
            AddField(table, "Postal code", this.billingPostalCode);
            AddField(table, "City", this.billingCity);
            AddField(table, "VAT number", this.vatNumber);
            AddField(table, null, this.useDirectDebit);
            AddField(table, "Account holder", this.accountHolder);
            AddField(table, "Account number", this.accountNumber);
            AddField(table, "Bank code", this.bankCode);
            AddField(table, "Bank", this.bankName);
            this.AutoScroll = true;
            this.Controls.Add(table);
            this.Size = new Size(500, 300);
            this.Name = "RegisterLicensePaymentControl";
            this.ResumeLayout(false);
        }
    }
}
