/*
 * View contract that exposes its LegalCompanyInformationController and binds to a CompanyProfile.
 */
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.Settings
{
    public interface ILegalCompanyInformationView : IControlView
    {
        LegalCompanyInformationController Controller { get; }

        void SetDataBinding(CompanyProfile companyProfile);
    }
}
