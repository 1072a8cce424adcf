using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Exceptions;

namespace Alrato.Ff.App.Logic.Settings
{
  /// <summary>
  /// Binds price options on the customer or the company entity itself, not on an options
  /// sub-object.
  /// </summary>
  public class SalesDocumentPriceOptionsController : ControlControllerBase
  {
    /// <summary>
    /// Initializes a new instance of <see cref="SalesDocumentPriceOptionsController"/> with the specified view.
    /// </summary>
    /// <param name="view">The controlled view.</param>
    public SalesDocumentPriceOptionsController(ISalesDocumentPriceOptionsView view) : base(view) {}

    /// <summary>
    /// Gets the underlying view.
    /// </summary>
    public ISalesDocumentPriceOptionsView View { get { return (ISalesDocumentPriceOptionsView) base.View; } }

    protected override void OnLoadCompanyProfile(CompanyProfile companyProfile)
    {
      View.LoadCompanyProfile(companyProfile);
      base.OnLoadCompanyProfile(companyProfile);
      // On profile load a null customer falls back to the company.
      if (customer == null) {
        View.SetDataBinding(companyProfile);
      } else {
        View.SetDataBinding(customer);
      }
    }
    
    private Customer customer;
    /// <summary>
    /// Gets or sets <see cref="Core.Entities.Customer"/> whose options must be edited instead of company ones.
    /// When set <see langword="null"/>, corresponding company options are edited.
    /// </summary>
    public Customer Customer
    {
      get { return customer; }
      set
      {
        customer = value;
        // Setting null binds null here, not the company; the fallback happens only on profile
        // load.
        View.SetDataBinding(value);
      }
    }
  }
}
