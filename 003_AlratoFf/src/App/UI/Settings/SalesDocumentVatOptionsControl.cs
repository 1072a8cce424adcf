/*
 * Edits the VAT mode, zone and group of one SalesDocumentOptions object, the company's or a
 * customer's. LoadCompanyProfile fills the choices, with zones and groups from the company
 * profile's country, and SetDataBinding picks the options object the editors change.
 */
using System;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Settings;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Localization;
using Alrato.WinForms.Editors;

namespace Alrato.Ff.App.UI.Settings
{
    /// <summary>
    /// VAT options of sales documents (VAT mode, zone and group of the company's country), edited
    /// on the company's or a customer's sales document options.
    /// </summary>
    public class SalesDocumentVatOptionsControl : BoundControlBase, ISalesDocumentVatOptionsView
    {
        private TableLayoutPanel table;
        private WinfraComboEditor vatMode;
        private WinfraComboEditor vatZone;
        private WinfraComboEditor vatGroup;

        public SalesDocumentVatOptionsControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new SalesDocumentVatOptionsController(this);
        }

        public new SalesDocumentVatOptionsController Controller
        {
            get { return (SalesDocumentVatOptionsController) base.Controller; }
        }

        #endregion

        #region ISalesDocumentVatOptionsView

        public void LoadCompanyProfile(CompanyProfile companyProfile)
        {
            // Zones and groups are read from the given profile's country only, so a customer's
            // options offer the zones and groups of the company's country.
            Country country = companyProfile.Country;
            LoadChoices(vatZone, () => country.VatZones, true);
            LoadChoices(vatGroup, () => country.VatGroups, true);
            // Mode names come from resources keyed "VatMode_" plus the member name, with an
            // underscore unlike the rounding keys of the price options; a missing resource falls
            // back to the member name.
            Array modes = Enum.GetValues(typeof(VatMode));
            var names = new string[modes.Length];
            for (int i = 0; i < modes.Length; i++)
                names[i] = Strings.ResourceManager.GetString("VatMode_" + modes.GetValue(i)) ?? modes.GetValue(i).ToString();
            LoadChoices(vatMode, modes, names, true);
        }

        public void SetDataBinding(SalesDocumentOptions salesDocumentOptions)
        {
            SetEditingObject(salesDocumentOptions);
        }

        #endregion

        /// <summary>
        /// The paths name properties directly, since the editing object is the SalesDocumentOptions
        /// itself and not its owner.
        /// </summary>
        private void InitializeComponent()
        {
            this.table = new TableLayoutPanel();
            this.vatMode = new WinfraComboEditor();
            this.vatZone = new WinfraComboEditor();
            this.vatGroup = new WinfraComboEditor();
            this.SuspendLayout();
            this.table.Dock = DockStyle.Top;
            this.table.AutoSize = true;
            this.table.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.table.ColumnCount = 2;
            this.table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            this.table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.table.Padding = new Padding(6);
            this.vatMode.Name = "vatMode";
            this.vatZone.Name = "vatZone";
            this.vatGroup.Name = "vatGroup";
            this.table.Controls.Add(new Label { Text = "VAT mode", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 0);
            this.table.Controls.Add(this.vatMode, 1, 0);
            this.table.Controls.Add(new Label { Text = "VAT zone", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 1);
            this.table.Controls.Add(this.vatZone, 1, 1);
            this.table.Controls.Add(new Label { Text = "VAT group", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 2);
            this.table.Controls.Add(this.vatGroup, 1, 2);
            this.vatMode.Dock = this.vatZone.Dock = this.vatGroup.Dock = DockStyle.Fill;
            Bind(vatMode, "VatMode");
            Bind(vatZone, "VatZone");
            Bind(vatGroup, "VatGroup");
            this.AutoScroll = true;
            this.Controls.Add(this.table);
            this.Size = new System.Drawing.Size(400, 110);
            this.ResumeLayout(false);
        }
    }
}
