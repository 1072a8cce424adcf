/*
 * Lays out six text editors in a field table and binds each to a property name. SetDataBinding
 * only has to hand the company profile to SetEditingObject; no field is copied by hand.
 */
using System.Drawing;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Settings;
using Alrato.Ff.Core.Entities;
using Alrato.WinForms.Editors;

namespace Alrato.Ff.App.UI.Settings
{
    /// <summary>
    /// The legal information of the company (owner, director, register, tax and VAT numbers),
    /// saved as it is changed.
    /// </summary>
    public class LegalCompanyInformationControl : BoundControlBase, ILegalCompanyInformationView
    {
        private WinfraTextEditor owner;
        private WinfraTextEditor director;
        private WinfraTextEditor companyRegisterName;
        private WinfraTextEditor companyRegisterId;
        private WinfraTextEditor taxNumber;
        private WinfraTextEditor vatNumber;

        public LegalCompanyInformationControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new LegalCompanyInformationController(this);
        }

        public new LegalCompanyInformationController Controller
        {
            get { return (LegalCompanyInformationController) base.Controller; }
        }

        #endregion

        public void SetDataBinding(CompanyProfile companyProfile)
        {
            // The bindings are set up in InitializeComponent, so a profile change needs only this
            // call.
            SetEditingObject(companyProfile);
        }

        /// <summary>
        /// Fields appear in the order AddField is called. Each Bind pairs one editor with the name
        /// of the property it follows.
        /// </summary>
        private void InitializeComponent()
        {
            this.owner = new WinfraTextEditor();
            this.director = new WinfraTextEditor();
            this.companyRegisterName = new WinfraTextEditor();
            this.companyRegisterId = new WinfraTextEditor();
            this.taxNumber = new WinfraTextEditor();
            this.vatNumber = new WinfraTextEditor();
            var table = CreateFieldTable();
            this.SuspendLayout();
            AddField(table, "Owner", this.owner);
            AddField(table, "Director", this.director);
            AddField(table, "Company register", this.companyRegisterName);
            AddField(table, "Company register ID", this.companyRegisterId);
            AddField(table, "Tax number", this.taxNumber);
            AddField(table, "VAT number", this.vatNumber);
            Bind(this.owner, "Owner");
            Bind(this.director, "Director");
            Bind(this.companyRegisterName, "CompanyRegisterName");
            Bind(this.companyRegisterId, "CompanyRegisterId");
            Bind(this.taxNumber, "TaxNumber");
            Bind(this.vatNumber, "VatNumber");
            this.Controls.Add(table);
            this.Size = new Size(400, 200);
            this.Name = "LegalCompanyInformationControl";
            this.ResumeLayout(false);
        }
    }
}
