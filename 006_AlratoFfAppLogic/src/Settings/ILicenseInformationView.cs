using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.Settings
{
    /// <summary>
    /// Shows the licence of the company profile (read only).
    /// </summary>
    public interface ILicenseInformationView : IControlView
    {
        LicenseInformationController Controller { get; }

        void SetDataBinding(CompanyProfile companyProfile);
    }
}
