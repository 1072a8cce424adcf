/*
 * Loads the license templates available online for a company profile into a view. The templates
 * are fetched from OnlineService inside TryExecTransactionally. OnLoadCompanyProfile calls the
 * base first and then loads for Context.CompanyProfile, so the list is refreshed on every profile
 * load. Load can also be called directly and returns the list it showed.
 */
namespace Alrato.Ff.App.Logic.Shared
{
    using System.Collections.Generic;
    using System.Windows.Forms;

    using DataObjects.NET.Remoting.Client.ListModels;
    using static DataObjects.NET.Session;

    using Alrato.Common.CommonService;
    using Alrato.Ff.Core.Services;

    using Entities = Core.Entities;

    public class AvailableLicenseTemplatesController : ControlControllerBase
    {
        public AvailableLicenseTemplatesController(IAvailableLicenseTemplatesView view)
            : base(view)
        {
        }

        public IAvailableLicenseTemplatesView View
        {
            get
            {
                return (IAvailableLicenseTemplatesView)base.View;
            }
        }

        protected override void OnLoadCompanyProfile(Entities.CompanyProfile companyProfile)
        {
            base.OnLoadCompanyProfile(companyProfile);
            // Loads for Context.CompanyProfile, read after the base call, rather than for the
            // companyProfile parameter.
            Load(this.Context.CompanyProfile);
        }


        #region Public methods

        public IList<LicenseTemplateData> Load(Entities.CompanyProfile companyProfile)
        {
            // try to get a list of templates. the service
            //  might throw an Exception.
            IList<LicenseTemplateData> templatesList = null;

            // If the delegate does not assign templatesList, null is passed to the view and also
            // returned.
            TryExecTransactionally(new TransactionalOperation(
                delegate()
                {
                    // The service is asked with the profile's FsAccount and Number.
                    templatesList = Session.GetService<OnlineService>().GetAvailableLicenseTemplates(companyProfile.FsAccount, companyProfile.Number);
                }
            ), true);

            View.LoadTemplates(templatesList);

            return templatesList;
        }
        #endregion
    }
}
