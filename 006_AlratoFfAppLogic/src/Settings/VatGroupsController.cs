/*
 * Manages the VAT groups of the company profile's country. It lists them when a profile is loaded,
 * creates a group from a name, and deletes the selected group when the Delete toolbar key is
 * pressed. New groups take their country from Context.CompanyProfile, while the list query uses
 * the profile passed to OnLoadCompanyProfile. Deletion runs inside ExecTransactionally.
 */
namespace Alrato.Ff.App.Logic.Settings
{
    using DataObjects.NET.Remoting.Client.ActionModels;
    using DataObjects.NET.Remoting.Client.ListModels;
    using static DataObjects.NET.Session;

    using Entities = Core.Entities;
    using Alrato.Ff.Core.Services;

    /// <summary>
    /// Controls one VatGroupsView.
    /// </summary>
    public class VatGroupsController : ControlControllerBase
    {
        public VatGroupsController(IVatGroupsView view)
            : base(view)
        {
        }

        public IVatGroupsView View
        {
            get
            {
                return (IVatGroupsView)base.View;
            }
        }

        #region Public methods

        /// <summary>
        /// Creates vatgroup
        /// </summary>
        public Entities.VatGroup CreateNew(string name)
        {
            // Context.CompanyProfile must already be set, since its Country becomes the new
            // group's country.
            return Create.VatGroup(this.Context.CompanyProfile.Country, name);
        }

        #endregion
        #region Protected methods

        protected override void OnLoadCompanyProfile(Entities.CompanyProfile companyProfile)
        {
            // Filters groups by the profile country's ID. The query text ends in a {0} placeholder
            // that this method leaves as it is.
            View.LoadVatGroups("Select VatGroup Where {{Country}} = " + companyProfile.Country.ID + " {0}");
            // The base handler is called only after the view has its query.
            base.OnLoadCompanyProfile(companyProfile);
        }

        #endregion
        #region Event handling

        public void OnToolClick(string key)
        {
            // Any key other than Delete passes through with no effect.
            switch (key)
            {
                case "Delete":
                    TransactionalOperation operation = null;
                    if (operation == null)
                        operation = new TransactionalOperation(
                            delegate()
                            {
                                // Removes the group the view has selected at the time the
                                // transactional operation runs.
                                View.SelectedVatGroup.Remove();
                            }
                            );
                    ExecTransactionally(operation);
                    break;
            }
        }

        #endregion
    }
}
