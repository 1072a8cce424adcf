using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Exceptions;
using Alrato.Ff.Core.Services;

namespace Alrato.Ff.App.Logic.Settings
{
  /// <summary>
  /// Implements the controller for editing sales order options.
  /// </summary>
  public class SalesOrderOptionsController : DocumentOptionsBaseController
  {
    /// <summary>
    /// Initializes a new instance of <see cref="SalesOrderOptionsController"/> with the specified view.
    /// </summary>
    /// <param name="view">The controlled view.</param>
    public SalesOrderOptionsController(ISalesOrderOptionsView view)
      : base(view)
    {
      
    }

    protected override void OnLoadCompanyProfile(CompanyProfile companyProfile)
    {
      base.OnLoadCompanyProfile(companyProfile);
      View.LoadLayouts(companyProfile, DocumentLayoutTypes.SalesOrderLayouts);
      // Binds the customer's sales order options when set, otherwise the company's.
      View.SetDataBinding(Customer==null ? (DocumentOptionsBase) companyProfile.SalesOrderOptions : Customer.SalesOrderOptions);
    }

    protected override void OnCustomerSet()
    {
      // A null Customer unbinds the view until the next profile load.
      View.SetDataBinding(Customer==null ? null : (DocumentOptionsBase) Customer.SalesOrderOptions);
    }
  }
}
