/*
 * Manages the VAT zones of the company profile's country. It lists them when a profile is loaded,
 * creates a zone from a name, and deletes the selected zone when the Delete toolbar key is
 * pressed. New zones get their country from Context.CompanyProfile, and the list query uses the
 * country of the profile handed to OnLoadCompanyProfile. Deletion is carried out by
 * ExecTransactionally.
 */
namespace Alrato.Ff.App.Logic.Settings
{
    using DataObjects.NET.Remoting.Client.ActionModels;
    using DataObjects.NET.Remoting.Client.ListModels;
    using static DataObjects.NET.Session;

    using Alrato.Data.Entities;
    using Entities = Core.Entities;
    
    /// <summary>
    /// Controls one VatZonesView.
    /// </summary>
    public class VatZonesController : ControlControllerBase
    {
        public VatZonesController(IVatZonesView view)
            : base(view)
        {
        }

        public IVatZonesView View
        {
            get
            {
                return (IVatZonesView)base.View;
            }
        }

        #region Public methods

        /// <summary>
        /// Creates vatzone
        /// </summary>
        public Entities.VatZone CreateNew(string name)
        {
            // Reads Context.CompanyProfile.Country, so the context needs a loaded profile before a
            // zone can be created.
            return Create.VatZone(this.Context.CompanyProfile.Country, name); 
        }

        #endregion
        #region Protected methods

        protected override void OnLoadCompanyProfile(Entities.CompanyProfile companyProfile)
        {
            // Selects only zones of the profile's country, matched by ID. The query keeps a
            // trailing {0} placeholder that is not filled here.
            View.LoadVatZones("Select VatZone Where {{Country}} = " + companyProfile.Country.ID + " {0}");
            // The base handler follows the list load.
            base.OnLoadCompanyProfile(companyProfile);
        }

        #endregion
        #region Event handling

        public void OnToolClick(string key)
        {
            // Only the Delete key has an effect.
            switch (key)
            {
                case "Delete":
                    TransactionalOperation operation = null;
                    if (operation == null)
                        operation = new TransactionalOperation(
                            delegate()
                            {
                                // Removes the zone selected in the view when the operation
                                // executes.
                                View.SelectedVatZone.Remove();
                            }
                            );
                    ExecTransactionally(operation);
                    break;
            }
        }

        #endregion
    }
}
