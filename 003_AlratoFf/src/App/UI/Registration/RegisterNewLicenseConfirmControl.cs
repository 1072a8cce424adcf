using System;
using System.Drawing;
using System.Windows.Forms;
using Alrato.Ff.App.Logic.Registration;
using Alrato.Ff.Localization;

namespace Alrato.Ff.App.UI.Registration
{
    /// <summary>
    /// Last page of the licence wizard: the price, and the confirmation that enables Finish.
    /// </summary>
    public class RegisterNewLicenseConfirmControl : ControlBase, IRegisterNewLicenseConfirmView
    {
        private Label price;
        private CheckBox confirmed;

        public RegisterNewLicenseConfirmControl()
        {
            InitializeComponent();
        }

        public bool Confirmed
        {
            get { return confirmed.Checked; }
            set { confirmed.Checked = value; }
        }

        public event EventHandler ConfirmedChanged;

        public void SetInvoicePrice(decimal price)
        {
            this.price.Text = string.Format("Price of the licence: {0:N2}", price);
        }

        private void confirmed_CheckedChanged(object sender, EventArgs e)
        {
            if (ConfirmedChanged != null)
                ConfirmedChanged(this, EventArgs.Empty);
        }

        private void InitializeComponent()
        {
            this.price = new Label();
            this.confirmed = new CheckBox();
            var table = CreateFieldTable();
            this.SuspendLayout();
            this.price.AutoSize = true;
            this.confirmed.AutoSize = true;
            this.confirmed.Text = Strings.ConfirmLicensePaymentText;
            this.confirmed.CheckedChanged += new EventHandler(this.confirmed_CheckedChanged);
            AddField(table, null, this.price);
            AddField(table, null, this.confirmed);
            this.Controls.Add(table);
            this.Size = new Size(500, 300);
            this.Name = "RegisterNewLicenseConfirmControl";
            this.ResumeLayout(false);
        }
    }
}
