/*
 * Price options view contract that exposes its controller. Its two SetDataBinding overloads bind
 * either a CompanyProfile or a Customer, and a separate method loads a company profile.
 */
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.Settings
{
    public interface ISalesDocumentPriceOptionsView : IControlView
    {
        SalesDocumentPriceOptionsController Controller { get; }

        void SetDataBinding(CompanyProfile companyProfile);
        void SetDataBinding(Customer customer);

        void LoadCompanyProfile(CompanyProfile companyProfile);
    }
}
