/*
 * Editor contract for a DocumentLayout: bind the layout, load the company profile, register
 * template functions, and fill template, header template and style choices from three string
 * arrays. BrowseForLogo takes the supported image types as one string and returns a string.
 */
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.Settings
{
    public interface IEditDocumentLayoutView : IControlView
    {
        void SetDataBinding(DocumentLayout layout);
        void LoadCompanyProfile(CompanyProfile companyProfile);
        string BrowseForLogo(string supportedImageTypes);
		void RegisterTemplateFunction(string functionName, string caption);
		void LoadAvailableTemplatesAndStyles(string[] templates, string[] headerTemplates, string[] styles);
    }
}
