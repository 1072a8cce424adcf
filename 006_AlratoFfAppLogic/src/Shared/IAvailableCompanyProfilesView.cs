/*
 * Company profile picker contract: load a list of CompanyProfileData, read back the selected
 * entry, or select the first one.
 */
using System.Collections.Generic;
using Alrato.Common.CommonService;

namespace Alrato.Ff.App.Logic.Shared
{
    public interface IAvailableCompanyProfilesView : IControlView
    {
        void LoadCompanyProfiles(IList<CompanyProfileData> list);
        CompanyProfileData SelectedCompanyProfile { get; }
        void SelectFirst();
    }
}
