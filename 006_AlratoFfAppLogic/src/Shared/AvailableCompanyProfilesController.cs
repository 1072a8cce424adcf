/*
 * Fills a view with the online company profiles of an account. Load(FsAccount) fetches the list
 * inside TryExecTransactionally and passes it on to Load(IList), which hands it straight to the
 * view.
 */
namespace Alrato.Ff.App.Logic.Shared
{
    using System.Collections.Generic;

    using DataObjects.NET.Remoting.Client.ListModels;
    using static DataObjects.NET.Session;
    using Alrato.Ff.Core.Entities;
    using Alrato.Ff.Core.Services;
    using Alrato.Common.CommonService;

    using Entities = Core.Entities;

    public class AvailableCompanyProfilesController : ControlControllerBase
    {
        public AvailableCompanyProfilesController(IAvailableCompanyProfilesView view)
            : base(view)
        {
        }

        public IAvailableCompanyProfilesView View
        {
            get
            {
                return (IAvailableCompanyProfilesView)base.View;
            }
        }

        #region Public methods

        public void Load(FsAccount account)
        {
            IList<CompanyProfileData> profiles = null;
            // If the delegate never assigns profiles, the variable keeps its null and null is what
            // the view receives.
            TryExecTransactionally(new TransactionalOperation(
                delegate()
                {
                    profiles = account.GetOnlineCompanyProfiles(true);
                }
            ), true);
            Load(profiles);
        }

        /// <summary>
        /// Set a list of company profiles
        /// </summary>
        public void Load(IList<CompanyProfileData> profiles)
        {
            // The list is passed through unchanged, including null.
            View.LoadCompanyProfiles(profiles);
        }
        #endregion
    }
}
