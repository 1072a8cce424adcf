using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Exceptions;
using Alrato.Ff.Core.Services;

namespace Alrato.Ff.App.Logic.Settings
{
  /// <summary>
  /// Implements the controller for editing legal company information.
  /// </summary>
  public class LegalCompanyInformationController : ControlControllerBase
  {
    /// <summary>
    /// Initializes a new instance of <see cref="LegalCompanyInformationController"/> with the specified view.
    /// </summary>
    /// <param name="view">The controlled view.</param>
    public LegalCompanyInformationController(ILegalCompanyInformationView view) : base(view)
    {
    }

    /// <summary>
    /// Gets the underlying view.
    /// </summary>
    public ILegalCompanyInformationView View { get { return (ILegalCompanyInformationView) base.View; } }
		
		/// <summary>
		/// Binds the whole profile, not a sub-object; the company info controller calls this.
		/// </summary>
		public void LoadCompanyProfile(CompanyProfile companyProfile) 
		{
      View.SetDataBinding(companyProfile);
		}
  }
}
