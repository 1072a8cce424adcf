/*
 * License template picker contract: load a list of LicenseTemplateData, read back the selected
 * entry, select the first one, and expose its AvailableLicenseTemplatesController.
 */
using System.Collections.Generic;
using Alrato.Common.CommonService;

namespace Alrato.Ff.App.Logic.Shared
{
    public interface IAvailableLicenseTemplatesView : IControlView
    {
        void LoadTemplates(IList<LicenseTemplateData> templates);
        LicenseTemplateData SelectedLicenseTemplate { get; }

        AvailableLicenseTemplatesController Controller { get; }

        void SelectFirst();
    }
}
