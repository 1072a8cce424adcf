/*
 * Edits one customer with five text fields in a field table at the top, bound by property name to
 * the customer given to SetDataBinding. Below them, a two-by-two grid of group boxes holds the
 * billing and delivery address choosers, the phone numbers and the e-mail addresses. These four
 * nested views keep their own controllers, which CustomerDetailsController reaches through the
 * ICustomerDetailsView properties.
 */
using System.Drawing;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Customers;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.App.UI.General;
using Alrato.Ff.App.UI.Settings;
using Alrato.Ff.App.UI.Shared;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Localization;
using Alrato.WinForms.Editors;

namespace Alrato.Ff.App.UI.Customers
{
    /// <summary>
    /// One customer: number, salutation, name, contact person and VAT number (saved as they are
    /// left), its billing and delivery address, phone numbers and e-mail addresses.
    /// </summary>
    public class CustomerDetailsControl : BoundControlBase, ICustomerDetailsView
    {
        private WinfraTextEditor number;
        private WinfraTextEditor salutation;
        private WinfraTextEditor name;
        private WinfraTextEditor contactPerson;
        private WinfraTextEditor vatNumber;
        private AddressChooserControl billingAddress;
        private AddressChooserControl deliveryAddress;
        private PhoneNumbersControl phoneNumbers;
        private EmailAddressesControl emailAddresses;

        public CustomerDetailsControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new CustomerDetailsController(this);
        }

        public new CustomerDetailsController Controller
        {
            get { return (CustomerDetailsController) base.Controller; }
        }

        #endregion

        #region ICustomerDetailsView

        public AddressChooserController BillingAddress
        {
            get { return billingAddress.Controller; }
        }

        public AddressChooserController DeliveryAddress
        {
            get { return deliveryAddress.Controller; }
        }

        public PhoneNumbersController PhoneNumbers
        {
            get { return phoneNumbers.Controller; }
        }

        public EmailAddressesController EmailAddresses
        {
            get { return emailAddresses.Controller; }
        }

        /// <summary>
        /// The customer becomes the edited object through SetEditingObject; the Bind calls in
        /// InitializeComponent name its properties, such as NumberFormatted.
        /// </summary>
        public void SetDataBinding(Customer customer)
        {
            SetEditingObject(customer);
        }

        #endregion

        /// <summary>
        /// Puts content into a captioned group box with both docked to fill, so the content takes
        /// the whole grid cell the box is placed in.
        /// </summary>
        private static GroupBox Group(string caption, Control content)
        {
            var group = new GroupBox();
            group.Text = caption;
            group.Dock = DockStyle.Fill;
            content.Dock = DockStyle.Fill;
            group.Controls.Add(content);
            return group;
        }

        /// <summary>
        /// The groups grid is added before the field table on purpose. WinForms docks the control
        /// added last first, so the top-docked fields claim their height and the grid fills what is
        /// left.
        /// </summary>
        private void InitializeComponent()
        {
            this.number = new WinfraTextEditor();
            this.salutation = new WinfraTextEditor();
            this.name = new WinfraTextEditor();
            this.contactPerson = new WinfraTextEditor();
            this.vatNumber = new WinfraTextEditor();
            this.billingAddress = new AddressChooserControl();
            this.deliveryAddress = new AddressChooserControl();
            this.phoneNumbers = new PhoneNumbersControl();
            this.emailAddresses = new EmailAddressesControl();
            var fields = CreateFieldTable();
            var groups = new TableLayoutPanel();
            this.SuspendLayout();
            this.number.Name = "number";
            this.salutation.Name = "salutation";
            this.name.Name = "name";
            this.contactPerson.Name = "contactPerson";
            this.vatNumber.Name = "vatNumber";
            AddField(fields, Strings.ExportCustomersNumber, this.number);
            AddField(fields, Strings.ExportCustomersSalutation, this.salutation);
            AddField(fields, Strings.ExportCustomersName, this.name);
            AddField(fields, Strings.ExportCustomersContactPerson, this.contactPerson);
            AddField(fields, Strings.ExportCustomersVatNumber, this.vatNumber);
            Bind(this.number, "NumberFormatted");
            Bind(this.salutation, "Salutation");
            Bind(this.name, "Name");
            Bind(this.contactPerson, "ContactPerson");
            Bind(this.vatNumber, "VatNumber");
            this.billingAddress.Name = "billingAddress";
            this.deliveryAddress.Name = "deliveryAddress";
            this.phoneNumbers.Name = "phoneNumbers";
            this.emailAddresses.Name = "emailAddresses";
            groups.Dock = DockStyle.Fill;
            groups.ColumnCount = 2;
            groups.RowCount = 2;
            groups.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            groups.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            groups.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            groups.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            groups.Controls.Add(Group(Strings.ExportCustomersBillingAdrPrefix, this.billingAddress), 0, 0);
            groups.Controls.Add(Group(Strings.ExportCustomersDeliveryAdrPrefix, this.deliveryAddress), 1, 0);
            groups.Controls.Add(Group(Dialogs.PhoneNumbers, this.phoneNumbers), 0, 1);
            groups.Controls.Add(Group(Dialogs.EmailAddresses, this.emailAddresses), 1, 1);
            this.Controls.Add(groups);
            this.Controls.Add(fields);
            this.Name = "CustomerDetailsControl";
            this.Size = new Size(640, 560);
            this.ResumeLayout(false);
        }
    }
}
