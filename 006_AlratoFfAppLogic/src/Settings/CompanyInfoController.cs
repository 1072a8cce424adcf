using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Exceptions;
using Alrato.Ff.Core.Services;

namespace Alrato.Ff.App.Logic.Settings
{
  /// <summary>
  /// Implements the controller for editing company information.
  /// </summary>
  public class CompanyInfoController : ControlControllerBase
  {
    /// <summary>
    /// Initializes a new instance of <see cref="CompanyInfoController"/> with the specified view.
    /// </summary>
    /// <param name="view">The controlled view.</param>
    public CompanyInfoController(ICompanyInfoView view)
      : base(view)
    {
    }

    /// <summary>
    /// Gets the underlying view.
    /// </summary>
    public ICompanyInfoView View { get { return (ICompanyInfoView) base.View; } }

    public void ShowNewCompanyWizard()
    {
      ShellController.ShowNewCompanyWizard();
    }

    protected override void OnLoadCompanyProfile(CompanyProfile companyProfile)
    {
      // Company profile may not be a profile following one from shell controller
      CompanyProfile cp = Context.CompanyProfile;
      if (cp != null)
      {
        View.NameAndAddress.LoadCompanyProfile(cp);
        View.LegalCompanyInformation.LoadCompanyProfile(cp);
        View.PhoneNumbers.LoadPhoneNumbers(cp.PhoneNumbers);
        View.EmailAddresses.LoadEmailAddresses(cp.EmailAddresses);
        // Only the first bank account is shown; a profile with no bank accounts would throw here.
        View.BankAccounts.LoadBankAccount(cp.BankAccounts[0]);
      }

      // The base call runs after the child views are loaded.
      base.OnLoadCompanyProfile(companyProfile);
    }
  }
}
