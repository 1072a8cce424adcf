/*
 * Collects a new customer's data in a table of captioned fields and hands it to OnCreate, while
 * Cancel goes to OnCancel. SetCustomerNumber, LoadVatZones, SetCustomerName, Clear and FocusName
 * fill and reset it from outside. The offered number is kept so CustomerNumber can tell an
 * untouched number from a typed one. The zone chosen by LoadVatZones is kept as the default that
 * Clear restores.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Localization;

namespace Alrato.Ff.App.UI.Shared
{
    /// <summary>
    /// The quick form for a new customer (number, name, billing address, contact, phone numbers,
    /// e-mail, VAT zone and number) with Create and Cancel. The number offered is the next one of
    /// the company's series; left as offered, the series gives it on creation.
    /// </summary>
    public class CreateCustomerControl : ControlBase, ICreateCustomerView
    {
        private TableLayoutPanel table;
        private TextBox number;
        private TextBox salutation;
        private TextBox name;
        private TextBox address1;
        private TextBox address2;
        private TextBox postalCode;
        private TextBox city;
        private TextBox country;
        private TextBox contactPerson;
        private TextBox phone;
        private TextBox cellPhone;
        private TextBox telefax;
        private TextBox email;
        private ComboBox vatZone;
        private TextBox vatNumber;
        private Button create;
        private Button cancel;
        /// <summary>
        /// The offered number as text, null until SetCustomerNumber runs.
        /// </summary>
        private string offeredNumber;
        /// <summary>
        /// Starts as the blank entry, the same value LoadVatZones uses when there is no default
        /// zone.
        /// </summary>
        private object defaultVatZone = string.Empty;

        public CreateCustomerControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new CreateCustomerController(this);
        }

        public new CreateCustomerController Controller
        {
            get { return (CreateCustomerController) base.Controller; }
        }

        #endregion

        #region ICreateCustomerView

        /// <summary>
        /// The number is kept as text too, so CustomerNumber can compare the field with it.
        /// </summary>
        public void SetCustomerNumber(int value)
        {
            offeredNumber = value.ToString();
            number.Text = offeredNumber;
        }

        public void Clear()
        {
            // Every TextBox among the table's direct children except number is emptied, so the
            // offered number stays for the next customer.
            foreach (Control control in table.Controls)
                if (control is TextBox && control != number)
                    control.Text = string.Empty;
            // The zone goes back to the remembered default if the list holds it; otherwise the
            // selection stays as it is.
            if (vatZone.Items.Contains(defaultVatZone))
                vatZone.SelectedItem = defaultVatZone;
        }

        public void SetCustomerName(string value)
        {
            name.Text = value;
        }

        public void FocusName()
        {
            name.Focus();
            name.SelectAll();
        }

        public void LoadVatZones(Country country)
        {
            vatZone.Items.Clear();
            vatZone.Items.Add(string.Empty);
            if (country != null)
                foreach (VatZone zone in country.VatZones)
                    vatZone.Items.Add(zone);
            // The default is the country's own default zone, or the blank entry when there is no
            // country or no default. Clear restores it later.
            defaultVatZone = country != null && country.DefaultVatZone != null ? (object) country.DefaultVatZone : string.Empty;
            vatZone.SelectedItem = defaultVatZone;
        }

        #endregion

        /// <summary>
        /// The number typed, or null to take the next one of the series (the offered number or none).
        /// </summary>
        private int? CustomerNumber
        {
            get
            {
                int value;
                // Blank or non-numeric text also gives null. For example, with 1005 offered,
                // "1005" and "abc" give null, while " 1007 " gives 1007.
                if (number.Text.Trim() == offeredNumber || !int.TryParse(number.Text.Trim(), out value))
                    return null;
                return value;
            }
        }

        private void create_Click(object sender, EventArgs e)
        {
            // The zone is null when the blank entry is chosen. The text fields are passed as
            // typed, untrimmed.
            Controller.OnCreate(CustomerNumber, salutation.Text, name.Text, address1.Text, address2.Text, postalCode.Text,
                city.Text, country.Text, contactPerson.Text, phone.Text, cellPhone.Text, telefax.Text, email.Text,
                vatZone.SelectedItem as VatZone, vatNumber.Text);
        }

        /// <summary>
        /// Fields appear in the table in the order of these calls.
        /// </summary>
        private TextBox AddTextField(string fieldName, string caption)
        {
            var box = new TextBox();
            box.Name = fieldName;
            AddField(table, caption, box);
            return box;
        }

        /// <summary>
        /// Fields go top to bottom in call order, with the VAT zone list between e-mail and VAT
        /// number and the buttons in a last row without a caption. AutoScroll lets the form scroll
        /// when the control is smaller than the table.
        /// </summary>
        private void InitializeComponent()
        {
            this.table = CreateFieldTable();
            this.vatZone = new ComboBox();
            this.create = new Button();
            this.cancel = new Button();
            var buttons = new FlowLayoutPanel();
            this.SuspendLayout();
            this.number = AddTextField("number", Strings.ExportCustomersNumber);
            this.salutation = AddTextField("salutation", Strings.ExportCustomersSalutation);
            this.name = AddTextField("name", Strings.ExportCustomersName);
            this.address1 = AddTextField("address1", Strings.ExportCustomersAdr1);
            this.address2 = AddTextField("address2", Strings.ExportCustomersAdr2);
            this.postalCode = AddTextField("postalCode", Strings.ExportCustomersAdrPostalCode);
            this.city = AddTextField("city", Strings.ExportCustomersAdrCity);
            this.country = AddTextField("country", Strings.ExportCustomersAdrCountry);
            this.contactPerson = AddTextField("contactPerson", Strings.ExportCustomersContactPerson);
            this.phone = AddTextField("phone", "Phone");
            this.cellPhone = AddTextField("cellPhone", Strings.DefaultCellPhoneName);
            this.telefax = AddTextField("telefax", "Fax");
            this.email = AddTextField("email", "E-mail");
            this.vatZone.Name = "vatZone";
            this.vatZone.DropDownStyle = ComboBoxStyle.DropDownList;
            this.vatZone.FormattingEnabled = true;
            this.vatZone.Format += (s, e) => { if (e.ListItem is VatZone) e.Value = ((VatZone) e.ListItem).Name; };
            AddField(this.table, Strings.ExportCustomersAdrVatZone, this.vatZone);
            this.vatNumber = AddTextField("vatNumber", Strings.ExportCustomersVatNumber);
            this.create.Name = "create";
            this.create.Text = "Create";
            this.create.AutoSize = true;
            this.create.Click += create_Click;
            this.cancel.Name = "cancel";
            this.cancel.Text = "Cancel";
            this.cancel.AutoSize = true;
            this.cancel.Click += (s, e) => Controller.OnCancel();
            buttons.AutoSize = true;
            buttons.Controls.AddRange(new Control[] { this.create, this.cancel });
            AddField(this.table, null, buttons);
            this.AutoScroll = true;
            this.Controls.Add(this.table);
            this.Name = "CreateCustomerControl";
            this.Size = new Size(360, 460);
            this.ResumeLayout(false);
        }
    }
}
