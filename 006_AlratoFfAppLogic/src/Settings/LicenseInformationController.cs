using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.Settings
{
  /// <summary>
  /// Implements the controller that shows the licence information of the company profile.
  /// </summary>
  public class LicenseInformationController : ControlControllerBase
  {
    /// <summary>
    /// Initializes a new instance of <see cref="LicenseInformationController"/> with the specified view.
    /// </summary>
    /// <param name="view">The controlled view.</param>
    public LicenseInformationController(ILicenseInformationView view) : base(view)
    {
    }

    /// <summary>
    /// Gets the underlying view.
    /// </summary>
    public ILicenseInformationView View { get { return (ILicenseInformationView) base.View; } }

    /// <summary>
    /// Binds the whole profile, whose CurrentLicense and LicenseExpires the view shows; the
    /// licence itself is only changed through registration.
    /// </summary>
    protected override void OnLoadCompanyProfile(CompanyProfile companyProfile)
    {
      View.SetDataBinding(companyProfile);
      base.OnLoadCompanyProfile(companyProfile);
    }
  }
}
