/*
 * Exposes five text boxes as the string properties of INameAndAddressView, so
 * NameAndAddressController reads and writes the name and address as plain text. SetEditing
 * switches the boxes between read-only and editable, relabels the Change button, and shows Cancel
 * only while editing. Both buttons only call the controller, which decides what happens next.
 */
using System.Drawing;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Settings;
using Alrato.Ff.Localization;

namespace Alrato.Ff.App.UI.Settings
{
    /// <summary>
    /// The company's name and address, shown read-only; Change lets them be edited and sends the
    /// change, Cancel drops it.
    /// </summary>
    public class NameAndAddressControl : ControlBase, INameAndAddressView
    {
        private TextBox company;
        private TextBox address1;
        private TextBox address2;
        private TextBox postalCode;
        private TextBox city;
        private Button changeButton;
        private Button cancelButton;

        public NameAndAddressControl()
        {
            InitializeComponent();
            // The Change button gets its caption only from SetEditing, so this call gives it text
            // and starts the page read-only with Cancel hidden.
            SetEditing(false);
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new NameAndAddressController(this);
        }

        public new NameAndAddressController Controller
        {
            get { return (NameAndAddressController) base.Controller; }
        }

        #endregion

        #region INameAndAddressView

        public string Company
        {
            get { return company.Text; }
            set { company.Text = value; }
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

        /// <summary>
        /// Set (empty) by CompanyInfoControl's designer code; the controller gives no country.
        /// </summary>
        public string Country { get; set; }

        public void SetEditing(bool isEditing)
        {
            // All five boxes follow the editing state together.
            foreach (TextBox box in new[] { company, address1, address2, postalCode, city })
                box.ReadOnly = !isEditing;
            // The button keeps the same click handler, Controller.OnChange, in both states; only
            // its caption changes.
            changeButton.Text = isEditing ? Strings.NameAndAddressAcceptChange : Dialogs.Change;
            cancelButton.Visible = isEditing;
        }

        #endregion

        /// <summary>
        /// The rows with empty labels place the second address line and the buttons under the field
        /// column without a caption.
        /// </summary>
        private void InitializeComponent()
        {
            this.company = new TextBox();
            this.address1 = new TextBox();
            this.address2 = new TextBox();
            this.postalCode = new TextBox();
            this.city = new TextBox();
            this.changeButton = new Button();
            this.cancelButton = new Button();
            var buttons = new FlowLayoutPanel();
            var table = CreateFieldTable();
            this.SuspendLayout();
            this.changeButton.AutoSize = true;
            this.changeButton.Name = "change";
            this.changeButton.Click += delegate { Controller.OnChange(); };
            this.cancelButton.AutoSize = true;
            this.cancelButton.Name = "cancel";
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += delegate { Controller.OnCancel(); };
            buttons.AutoSize = true;
            buttons.Controls.Add(this.changeButton);
            buttons.Controls.Add(this.cancelButton);
            AddField(table, "Company", this.company);
            AddField(table, "Address", this.address1);
            AddField(table, string.Empty, this.address2);
            AddField(table, "Postal code", this.postalCode);
            AddField(table, "City", this.city);
            AddField(table, string.Empty, buttons);
            this.Controls.Add(table);
            this.Size = new Size(400, 220);
            this.Name = "NameAndAddressControl";
            this.ResumeLayout(false);
        }
    }
}
