/*
 * Manages the VAT code references of the company's country. It lists them in the view, creates new
 * ones and deletes the selected one. Before creating, CreateNew asks VatService for an existing
 * reference with the same zone, group, code and dates. If that match is open-ended and started
 * earlier, the user can end it and create the new reference. OnLoadCompanyProfile fills the list
 * and country settings whenever a profile is loaded, and OnToolClick handles the Delete toolbar
 * key.
 */
namespace Alrato.Ff.App.Logic.Settings
{
    using System;
    using System.Windows.Forms;

    using DataObjects.NET.Remoting.Client.ActionModels;
    using DataObjects.NET.Remoting.Client.ListModels;
    using static DataObjects.NET.Session;

    using Entities=Core.Entities;
    
    using Alrato.Ff.Core.Services;
    using Alrato.Ff.Localization;

    using Alrato.Data.Entities;
    using Alrato.Data;
    
    using Alrato.WinForms;

 
    /// <summary>
    /// Controls the VAT code references view.
    /// </summary>
    public class VatCodeReferencesController : ControlControllerBase
    {
        public VatCodeReferencesController(IVatCodeReferencesView view)
            : base(view)
        {
        }

        public IVatCodeReferencesView View
        {
            get
            {
                return (IVatCodeReferencesView)base.View;
            }
        }

        #region Public methods

        /// <summary>
        /// Creates vatcodereference
        /// </summary>
        public Entities.VatCodeReference CreateNew(Entities.VatZone vatZone, Entities.VatGroup vatGroup, Entities.VatCode vatCode, DateTime? activeFrom, DateTime? activeUntil)
        {
            VatService vatService = Session.GetService<VatService>();
            // DoesCodeReferenceExist returns the clashing reference or null. Null means the
            // combination is free, and the new reference is created at once.
            Entities.VatCodeReference code = vatService.DoesCodeReferenceExist(vatZone, vatGroup, vatCode, activeFrom, activeUntil);
            if (code == null)
            {
                return Create.VatCodeReference(vatZone, vatGroup, vatCode, activeFrom, activeUntil, true);
            }
            else
            {
                // A clash is resolvable only when the existing reference has no end date, the new
                // one has a start date, and the existing one started earlier. For example, if the
                // new start is day D, the question shows D and D minus one day.
                if (code.ActiveUntil == null && activeFrom != null && code.ActiveFrom < activeFrom)
                {
                    DialogResult result = MessageBox.Show(
                        string.Format(Strings.ChangeVatMappingActiveUntilMessage, activeFrom.Value.Date.ToShortDateString(),
                        activeFrom.Value.AddDays(-1).ToShortDateString()),
                        Strings.ChangeVatMappingActiveUntilHeader, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                    // If the user declines, the existing reference is left as it was and null is
                    // returned, so callers must treat null as "nothing created".
                    if (result == DialogResult.Yes)
                    {
                        // The old reference's ActiveUntil becomes the new start date itself, and
                        // then the new reference is created.
                        code.ActiveUntil = activeFrom.Value;
                        return Create.VatCodeReference(vatZone, vatGroup, vatCode, activeFrom, activeUntil, true);
                    }
                    else
                        return null;
                }
                // Any other clash is rejected with an error box and null. This covers an existing
                // end date, a new reference without a start, or an existing one starting on or
                // after the new start.
                MessageBox.Show(Strings.VatCodeReferenceAlreadyExistsMessage, Strings.VatCodeReferenceAlreadyExistsHeader, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }           
        }

        #endregion
        #region Protected methods

        protected override void OnLoadCompanyProfile(Entities.CompanyProfile companyProfile)
        {
                // The query keeps only references whose zone belongs to the profile's country,
                // matched by country ID. It ends in a {0} placeholder that this method does not
                // fill.
                View.LoadVatCodeReferences("Select VatCodeReference Where {{Zone.Country}} = " + 
                    companyProfile.Country.ID +
                    " {0}");
                View.LoadCountrySettings(companyProfile.Country);
                // The base handler runs after the list and country settings are loaded.
                base.OnLoadCompanyProfile(companyProfile);
        }
    
        #endregion
        #region Event handling

        public void OnToolClick(string key)
        {
            // Only the Delete key is handled; any other key does nothing.
            switch (key)
            {
                case "Delete":
                    TransactionalOperation operation = null;
                    if (operation == null)
                        operation = new TransactionalOperation(
                            delegate() {
                                          // Removes whichever reference the view has selected when
                                          // the operation runs, inside ExecTransactionally.
                                          View.SelectedVatCodeReference.Remove();
                                      }
                            );
                    ExecTransactionally(operation);
                    break;
            }
        }
     
        #endregion
    }
}
