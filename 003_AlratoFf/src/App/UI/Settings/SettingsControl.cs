/*
 * Builds the Settings area as a tab control with one page per settings control, in the order of
 * the AddPage calls. Each page's controller is exposed through a property of ISettingsView, and a
 * SettingsController is created for this view.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Settings;

namespace Alrato.Ff.App.UI.Settings
{
    /// <summary>
    /// The Settings area: one tab per settings page. A page is added with a field for its control,
    /// an AddPage line in InitializeComponent and its controller in the matching property; the
    /// properties of pages not added yet give null.
    /// </summary>
    public class SettingsControl : TabsControlBase, ISettingsView
    {
        private CompanyInfoControl companyInfoControl;
        private NumberSeriesControl numberSeriesControl;
        private DocumentLayoutControl documentLayoutControl;
        private DocumentOptionsControl documentOptionsControl;
        private VatControl vatControl;
        private PricesControl pricesControl;
        private GeneralControl generalControl;

        public SettingsControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new SettingsController(this);
        }

        public new SettingsController Controller
        {
            get { return (SettingsController) base.Controller; }
        }

        #endregion

        #region Pages

        /// <summary>
        /// Each property forwards to the controller of a page control whose field is assigned only
        /// in InitializeComponent, which the constructor calls.
        /// </summary>
        public CompanyInfoController CompanyInfo
        {
            get { return companyInfoControl.Controller; }
        }

        public NumberSeriesController NumberSeries
        {
            get { return numberSeriesControl.Controller; }
        }

        public DocumentLayoutController DocumentLayout
        {
            get { return documentLayoutControl.Controller; }
        }

        public DocumentOptionsController DocumentOptions
        {
            get { return documentOptionsControl.Controller; }
        }

        public VatController Vat
        {
            get { return vatControl.Controller; }
        }

        public PricesController Prices
        {
            get { return pricesControl.Controller; }
        }

        public GeneralController General
        {
            get { return generalControl.Controller; }
        }


        #endregion

        /// <summary>
        /// The tabControl field comes from TabsControlBase; it is created here and added to
        /// Controls at the end. Every tab caption is literal text except the number series one,
        /// which comes from the localized Dialogs resources.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl = new TabControl();
            this.companyInfoControl = new CompanyInfoControl();
            this.numberSeriesControl = new NumberSeriesControl();
            this.documentLayoutControl = new DocumentLayoutControl();
            this.documentOptionsControl = new DocumentOptionsControl();
            this.vatControl = new VatControl();
            this.pricesControl = new PricesControl();
            this.generalControl = new GeneralControl();
            this.SuspendLayout();
            this.tabControl.Dock = DockStyle.Fill;
            this.companyInfoControl.Name = "companyInfoControl";
            AddPage(this.companyInfoControl, "Company info");
            this.numberSeriesControl.Name = "numberSeriesControl";
            AddPage(this.numberSeriesControl, Alrato.Ff.Localization.Dialogs.NumberSeries);
            this.documentLayoutControl.Name = "documentLayoutControl";
            AddPage(this.documentLayoutControl, "Document layouts");
            this.documentOptionsControl.Name = "documentOptionsControl";
            AddPage(this.documentOptionsControl, "Document options");
            this.vatControl.Name = "vatControl";
            AddPage(this.vatControl, "VAT");
            this.pricesControl.Name = "pricesControl";
            AddPage(this.pricesControl, "Prices");
            this.generalControl.Name = "generalControl";
            AddPage(this.generalControl, "General");
            this.Controls.Add(this.tabControl);
            this.Size = new Size(900, 600);
            this.Name = "SettingsControl";
            this.ResumeLayout(false);
        }
    }
}
