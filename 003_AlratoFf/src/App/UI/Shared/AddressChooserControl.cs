/*
 * Shows a customer address in two panels that swap visibility. The view panel holds a pick list, a
 * label with the address in use and an Edit button. The edit panel holds text fields, a VAT zone
 * list and the OK, New address and Cancel buttons. SetAddressList, LoadAddress, ShowEdit and
 * HideEdit fill and switch the panels from outside, and the user's picks and clicks go back
 * through Use, ShowEdit, ChangeTo and CreateNew. A loading counter keeps list changes made by code
 * from acting as the user's pick, and ReadOnly locks the picker and closes the editor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Localization;
using DataObjects.NET;

namespace Alrato.Ff.App.UI.Shared
{
    /// <summary>
    /// An address of a customer (billing or delivery; also in the document editors): the address in
    /// use, a list of the customer's addresses to pick another, and an editor that changes the
    /// address in use or makes a new one.
    /// </summary>
    public class AddressChooserControl : ControlBase, IAddressChooserView
    {
        private Panel viewPanel;
        private ComboBox addresses;
        private Label current;
        private Button edit;
        private TableLayoutPanel editPanel;
        private TextBox address1;
        private TextBox address2;
        private TextBox address3;
        private TextBox postalCode;
        private TextBox city;
        private TextBox country;
        private ComboBox vatZone;
        private Button change;
        private Button createNew;
        private Button cancel;
        private bool readOnly;
        /// <summary>
        /// Depth counter, raised while code changes the address list. While it is above zero the
        /// selection handler does nothing. Because it counts, nested calls go 0, 1, 2, 1, 0 and
        /// picks are ignored until the outermost call ends.
        /// </summary>
        private int loading;

        public AddressChooserControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new AddressChooserController(this);
        }

        public new AddressChooserController Controller
        {
            get { return (AddressChooserController) base.Controller; }
        }

        #endregion

        #region IAddressChooserView

        public void SetAddressList(QueryResult list)
        {
            // The finally block lowers the counter even if filling throws, so later user picks are
            // not ignored for good.
            loading++;
            try
            {
                addresses.Items.Clear();
                // A null list leaves the picker empty.
                if (list != null)
                    foreach (Address address in list)
                        addresses.Items.Add(address);
            }
            finally
            {
                loading--;
            }
        }

        public void LoadAddress(Address address)
        {
            loading++;
            try
            {
                // An address missing from the list is added first so it can be selected. A null
                // address clears both the selection and the label.
                if (address != null && !addresses.Items.Contains(address))
                    addresses.Items.Add(address);
                addresses.SelectedItem = address;
                current.Text = address == null ? string.Empty : address.AsLabel;
            }
            finally
            {
                loading--;
            }
        }

        public void ShowEdit(Address address)
        {
            // In read-only mode the editor never opens. A null address opens it with the fields as
            // they are.
            if (readOnly)
                return;
            if (address != null)
                LoadFromAddress(address);
            viewPanel.Visible = false;
            editPanel.Visible = true;
            address1.Focus();
        }

        public void HideEdit()
        {
            editPanel.Visible = false;
            viewPanel.Visible = true;
        }

        public bool ReadOnly
        {
            get { return readOnly; }
            // Turning read-only on also closes an open editor. Turning it off only enables the
            // list and Edit; it does not reopen the editor.
            set
            {
                readOnly = value;
                addresses.Enabled = !value;
                edit.Enabled = !value;
                if (value)
                    HideEdit();
            }
        }

        public void LoadVatZones(Country country)
        {
            // The chosen zone survives the reload when the new list still holds it; otherwise the
            // blank first entry is chosen.
            object selected = vatZone.SelectedItem;
            vatZone.Items.Clear();
            // The blank first entry stands for no zone. SelectedVatZone reads it as null because
            // it is not a VatZone.
            vatZone.Items.Add(string.Empty);
            if (country != null)
                foreach (VatZone zone in country.VatZones)
                    vatZone.Items.Add(zone);
            vatZone.SelectedItem = selected != null && vatZone.Items.Contains(selected) ? selected : vatZone.Items[0];
        }

        public void ClearEditor()
        {
            // All six text fields are emptied, and the first zone entry is chosen when the list
            // has one.
            address1.Text = address2.Text = address3.Text = postalCode.Text = city.Text = country.Text = string.Empty;
            if (vatZone.Items.Count > 0)
                vatZone.SelectedIndex = 0;
        }

        public void LoadFromAddress(Address address)
        {
            address1.Text = address.Address1;
            address2.Text = address.Address2;
            address3.Text = address.Address3;
            postalCode.Text = address.PostalCode;
            city.Text = address.City;
            country.Text = address.Country;
            // A zone outside the current list is appended so that the address's own zone can still
            // be shown. With no zone, the first entry is chosen, which is the blank one once
            // LoadVatZones has run.
            if (address.VatZone != null && !vatZone.Items.Contains(address.VatZone))
                vatZone.Items.Add(address.VatZone);
            vatZone.SelectedItem = (object) address.VatZone ?? (vatZone.Items.Count > 0 ? vatZone.Items[0] : null);
        }

        #endregion

        /// <summary>
        /// Null for the blank entry or no choice, and that null is what ChangeTo and CreateNew
        /// receive as the zone.
        /// </summary>
        private VatZone SelectedVatZone
        {
            get { return vatZone.SelectedItem as VatZone; }
        }

        private void addresses_SelectionChangeCommitted(object sender, EventArgs e)
        {
            var address = addresses.SelectedItem as Address;
            // Ignores the change while the list is being filled, in read-only mode, and when the
            // item is not an Address.
            if (loading > 0 || readOnly || address == null)
                return;
            Controller.TryExecTransactionally(() => Controller.Use(address));
        }

        private static void FormatItem(object sender, ListControlConvertEventArgs e)
        {
            // Shared by both combo boxes. An address shows on one line: its AsString is trimmed
            // and each CRLF becomes ", ", so lines A and B read "A, B". A zone shows its Name, and
            // anything else, such as the blank entry, keeps its default text.
            var address = e.ListItem as Address;
            if (address != null)
                e.Value = address.AsString.Trim().Replace("\r\n", ", ");
            else if (e.ListItem is VatZone)
                e.Value = ((VatZone) e.ListItem).Name;
        }

        /// <summary>
        /// Returns the box so the caller keeps a reference; AddField places it with its caption in
        /// the table.
        /// </summary>
        private static TextBox AddTextField(TableLayoutPanel table, string name, string caption)
        {
            var box = new TextBox();
            box.Name = name;
            AddField(table, caption, box);
            return box;
        }

        /// <summary>
        /// Builds the view panel and the edit panel, which starts hidden. Both fill the control,
        /// and ShowEdit or HideEdit show one at a time. Edit, or a double-click on the label when
        /// not read-only, asks the controller to open the editor. OK sends the fields to ChangeTo,
        /// New address sends them to CreateNew, and Cancel only hides the editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.viewPanel = new Panel();
            this.addresses = new ComboBox();
            this.current = new Label();
            this.edit = new Button();
            this.editPanel = CreateFieldTable();
            this.vatZone = new ComboBox();
            this.change = new Button();
            this.createNew = new Button();
            this.cancel = new Button();
            var buttons = new FlowLayoutPanel();
            this.SuspendLayout();
            // the address in use, with the list to pick another and the Edit button
            this.addresses.Name = "addresses";
            this.addresses.Dock = DockStyle.Top;
            this.addresses.DropDownStyle = ComboBoxStyle.DropDownList;
            this.addresses.FormattingEnabled = true;
            this.addresses.Format += FormatItem;
            this.addresses.SelectionChangeCommitted += addresses_SelectionChangeCommitted;
            this.current.Name = "current";
            this.current.Dock = DockStyle.Fill;
            this.current.Padding = new Padding(3);
            this.edit.Name = "edit";
            this.edit.Text = "Edit";
            this.edit.Dock = DockStyle.Bottom;
            this.edit.Click += (s, e) => Controller.ShowEdit();
            this.current.DoubleClick += (s, e) => { if (!readOnly) Controller.ShowEdit(); };
            this.viewPanel.Dock = DockStyle.Fill;
            this.viewPanel.Controls.Add(this.current);
            this.viewPanel.Controls.Add(this.edit);
            this.viewPanel.Controls.Add(this.addresses);
            // the editor
            this.editPanel.Name = "editPanel";
            this.editPanel.Dock = DockStyle.Fill;
            this.editPanel.AutoScroll = true;
            this.editPanel.Visible = false;
            this.address1 = AddTextField(this.editPanel, "address1", Strings.ExportCustomersAdr1);
            this.address2 = AddTextField(this.editPanel, "address2", Strings.ExportCustomersAdr2);
            this.address3 = AddTextField(this.editPanel, "address3", Strings.ExportCustomersAdr3);
            this.postalCode = AddTextField(this.editPanel, "postalCode", Strings.ExportCustomersAdrPostalCode);
            this.city = AddTextField(this.editPanel, "city", Strings.ExportCustomersAdrCity);
            this.country = AddTextField(this.editPanel, "country", Strings.ExportCustomersAdrCountry);
            this.vatZone.Name = "vatZone";
            this.vatZone.DropDownStyle = ComboBoxStyle.DropDownList;
            this.vatZone.FormattingEnabled = true;
            this.vatZone.Format += FormatItem;
            AddField(this.editPanel, Strings.ExportCustomersAdrVatZone, this.vatZone);
            this.change.Name = "change";
            this.change.Text = "OK";
            this.change.AutoSize = true;
            this.change.Click += (s, e) => Controller.ChangeTo(address1.Text, address2.Text, address3.Text, postalCode.Text, city.Text, country.Text, SelectedVatZone);
            this.createNew.Name = "createNew";
            this.createNew.Text = "New address";
            this.createNew.AutoSize = true;
            this.createNew.Click += (s, e) => Controller.CreateNew(address1.Text, address2.Text, address3.Text, postalCode.Text, city.Text, country.Text, SelectedVatZone);
            this.cancel.Name = "cancel";
            this.cancel.Text = "Cancel";
            this.cancel.AutoSize = true;
            this.cancel.Click += (s, e) => HideEdit();
            buttons.AutoSize = true;
            buttons.Controls.AddRange(new Control[] { this.change, this.createNew, this.cancel });
            AddField(this.editPanel, null, buttons);
            this.Controls.Add(this.viewPanel);
            this.Controls.Add(this.editPanel);
            this.Name = "AddressChooserControl";
            this.Size = new Size(300, 240);
            this.ResumeLayout(false);
        }
    }
}
