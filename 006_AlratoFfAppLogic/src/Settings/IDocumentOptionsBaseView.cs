/*
 * Base contract for document option views, extended by the invoice options contract. It binds a
 * DocumentOptionsBase, registers template functions by name and caption, loads e-mail templates,
 * and loads a company profile's layouts with a DocumentLayoutTypes argument.
 */
using Alrato.Ff.Core.Entities;
using Alrato.Data.Entities;

namespace Alrato.Ff.App.Logic.Settings
{
    public interface IDocumentOptionsBaseView : IControlView
    {
		void SetDataBinding(DocumentOptionsBase documentOptions);
		void RegisterTemplateFunction(string functionName, string caption);
		void LoadEmailTemplates(DataObjectCollection<EmailTemplate> emailTemplates);
		void LoadLayouts(CompanyProfile companyProfile, DocumentLayoutTypes includeTypes);
    }
}
