/*
 * VAT options view contract: load a CompanyProfile and bind a SalesDocumentOptions instance.
 */
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.Settings
{
    public interface ISalesDocumentVatOptionsView : IControlView
    {
        void LoadCompanyProfile(CompanyProfile companyProfile);
        void SetDataBinding(SalesDocumentOptions salesDocumentOptions);
    }
}
