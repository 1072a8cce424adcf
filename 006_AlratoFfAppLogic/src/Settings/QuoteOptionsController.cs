using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Exceptions;
using Alrato.Ff.Core.Services;

namespace Alrato.Ff.App.Logic.Settings
{
  /// <summary>
  /// Implements the controller for editing quote options.
  /// </summary>
  public class QuoteOptionsController : DocumentOptionsBaseController
  {
    /// <summary>
    /// Initializes a new instance of <see cref="QuoteOptionsController"/> with the specified view.
    /// </summary>
    /// <param name="view">The controlled view.</param>
    public QuoteOptionsController(IQuoteOptionsView view)
      : base(view)
    {
      
    }

    protected override void OnLoadCompanyProfile(CompanyProfile companyProfile)
    {
      base.OnLoadCompanyProfile(companyProfile);
      View.LoadLayouts(companyProfile, DocumentLayoutTypes.QuoteLayouts);
      // Binds the customer's quote options when set, otherwise the company's.
      View.SetDataBinding(Customer==null ? (DocumentOptionsBase) companyProfile.QuoteOptions : Customer.QuoteOptions);
    }

    protected override void OnCustomerSet()
    {
      // A null Customer unbinds the view until the next profile load.
      View.SetDataBinding(Customer==null ? null : (DocumentOptionsBase) Customer.QuoteOptions);
    }
  }
}
