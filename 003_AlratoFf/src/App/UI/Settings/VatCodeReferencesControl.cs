/*
 * Lists a country's VAT code references in a grid and adds new ones from a bottom panel of zone,
 * group and code lists and two optional dates. The controller sets the grid's query and fills the
 * lists; each drop-down and each batch of data changes refills them from the company profile's
 * country while keeping the current choices.
 */
using System;
using System.Windows.Forms;
using Alrato.Data;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Settings;
using Alrato.Ff.Core.Entities;
using Infragistics.Win.UltraWinGrid;

namespace Alrato.Ff.App.UI.Settings
{
    /// <summary>
    /// Which VAT code applies to a zone and group from when until when: the references of the
    /// company's country in the grid (dates and comment editable), a new one made from the zone,
    /// group, code and dates chosen below it, Delete removes the chosen one.
    /// </summary>
    public class VatCodeReferencesControl : GridControlBase, IVatCodeReferencesView
    {
        private FlowLayoutPanel addPanel;
        private ComboBox zone;
        private ComboBox group;
        private ComboBox code;
        private DateTimePicker activeFrom;
        private DateTimePicker activeUntil;
        private Button add;

        public VatCodeReferencesControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new VatCodeReferencesController(this);
        }

        public new VatCodeReferencesController Controller
        {
            get { return (VatCodeReferencesController) base.Controller; }
        }

        #endregion

        #region IVatCodeReferencesView

        public VatCodeReference SelectedVatCodeReference
        {
            get { return SelectedObject as VatCodeReference; }
        }

        public void LoadVatCodeReferences(string query)
        {
            dataSource.SelectCommand = query;
        }

        public void LoadCountrySettings(Country country)
        {
            Fill(zone, country.VatZones);
            Fill(group, country.VatGroups);
            Fill(code, country.VatCodes);
        }

        #endregion

        /// <summary>
        /// Clears first, so each refill replaces the items instead of appending to them, which also
        /// drops the current selection.
        /// </summary>
        private static void Fill(ComboBox combo, System.Collections.IEnumerable objects)
        {
            combo.Items.Clear();
            foreach (object o in objects)
                combo.Items.Add(o);
        }

        /// <summary>
        /// Codes, zones and groups added or renamed on the other lists can be chosen at once.
        /// </summary>
        private void combo_DropDown(object sender, EventArgs e)
        {
            // Without a company profile there is no country to read, so the lists are left as they
            // are.
            if (Controller.Context.CompanyProfile != null)
            {
                // Fill clears the items and with them the selection, so each choice is saved first
                // and set back after, selecting the same object when the refreshed list still
                // holds it.
                object zoneValue = zone.SelectedItem, groupValue = group.SelectedItem, codeValue = code.SelectedItem;
                LoadCountrySettings(Controller.Context.CompanyProfile.Country);
                zone.SelectedItem = zoneValue;
                group.SelectedItem = groupValue;
                code.SelectedItem = codeValue;
            }
        }

        protected override void DataObject_AfterChanges(BatchEventsArgs e)
        {
            base.DataObject_AfterChanges(e);
            // Refills the three lists after each batch of changes the base class handles, so
            // zones, groups and codes changed elsewhere appear without a drop-down.
            combo_DropDown(this, EventArgs.Empty);
        }

        protected override void OnToolClick(string key)
        {
            // The Delete tool reaches the controller only while a reference row is selected; with
            // none it does nothing.
            if (SelectedVatCodeReference != null)
                Controller.OnToolClick(key);
        }

        private void add_Click(object sender, EventArgs e)
        {
            // Zone, group and code are all required, or Add does nothing. An unchecked date picker
            // gives null and a checked one its date with the time cut off, so 15:30 on a day
            // becomes midnight of that day.
            if (zone.SelectedItem == null || group.SelectedItem == null || code.SelectedItem == null)
                return;
            DateTime? from = activeFrom.Checked ? activeFrom.Value.Date : (DateTime?) null;
            DateTime? until = activeUntil.Checked ? activeUntil.Value.Date : (DateTime?) null;
            Controller.TryExecTransactionally(() => Controller.CreateNew((VatZone) zone.SelectedItem,
                (VatGroup) group.SelectedItem, (VatCode) code.SelectedItem, from, until));
        }

        private ComboBox NewCombo(string name)
        {
            var combo = new ComboBox { Name = name, DropDownStyle = ComboBoxStyle.DropDownList, Width = 130 };
            combo.DropDown += combo_DropDown;
            return combo;
        }

        /// <summary>
        /// New rows come only from the panel at the bottom, so the grid offers no add row;
        /// activeUntil starts unchecked, leaving a new reference without an end date unless one is
        /// set.
        /// </summary>
        private void InitializeComponent()
        {
            this.addPanel = new FlowLayoutPanel();
            this.zone = NewCombo("zone");
            this.group = NewCombo("group");
            this.code = NewCombo("code");
            this.activeFrom = new DateTimePicker();
            this.activeUntil = new DateTimePicker();
            this.add = new Button();
            AddTool("Delete", "Delete");
            SetColumns(typeof(VatCodeReference),
                new[] { "Zone", "Group", "Code", "ActiveFrom", "ActiveUntil", "Comment" },
                new[] { "VAT zone", "VAT group", "VAT code", "Active from", "Active until", "Comment" });
            grid.DisplayLayout.Override.AllowAddNew = AllowAddNew.No;
            // References made by the controller (not in the grid) show up as they are created.
            dataSource.IgnoreAutoEvents = false;
            this.activeFrom.Name = "activeFrom";
            this.activeFrom.Format = DateTimePickerFormat.Short;
            this.activeFrom.ShowCheckBox = true;
            this.activeFrom.Width = 120;
            this.activeUntil.Name = "activeUntil";
            this.activeUntil.Format = DateTimePickerFormat.Short;
            this.activeUntil.ShowCheckBox = true;
            this.activeUntil.Checked = false;
            this.activeUntil.Width = 120;
            this.add.Name = "add";
            this.add.Text = "Add";
            this.add.AutoSize = true;
            this.add.Click += add_Click;
            this.addPanel.Dock = DockStyle.Bottom;
            this.addPanel.AutoSize = true;
            this.addPanel.Controls.AddRange(new Control[] {
                new Label { Text = "New:", AutoSize = true, Margin = new Padding(3, 7, 3, 0) },
                this.zone, this.group, this.code, this.activeFrom, this.activeUntil, this.add });
            this.Controls.Add(this.addPanel);
            this.Size = new System.Drawing.Size(700, 220);
        }
    }
}
