using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Exceptions;
using Alrato.Ff.Core.Services;

namespace Alrato.Ff.App.Logic.Settings
{
  /// <summary>
  /// Implements the controller for <see cref="SalesDocumentVatOptions"/> edit.
  /// </summary>
  public class SalesDocumentVatOptionsController : ControlControllerBase
  {
    /// <summary>
    /// Initializes a new instance of <see cref="SalesDocumentVatOptionsController"/> with the specified view.
    /// </summary>
    /// <param name="view">The controlled view.</param>
    public SalesDocumentVatOptionsController(ISalesDocumentVatOptionsView view) : base(view) {}

    /// <summary>
    /// Gets the underlying view.
    /// </summary>
    public ISalesDocumentVatOptionsView View { get { return (ISalesDocumentVatOptionsView) base.View; } }

    protected override void OnLoadCompanyProfile(CompanyProfile companyProfile)
    {
      View.LoadCompanyProfile(companyProfile);
      base.OnLoadCompanyProfile(companyProfile);
      // Binds the customer's sales document options when set, otherwise the company's.
      View.SetDataBinding(customer==null ? (SalesDocumentOptions) companyProfile.SalesDocumentOptions : customer.SalesDocumentOptions);
    }
    
    private Customer customer;
    /// <summary>
    /// Gets or sets <see cref="Core.Entities.Customer"/> those options must be edited instead of company options.
    /// When set to <see langword="null"/> corresponding company options are edited.
    /// </summary>
    public Customer Customer
    {
      get { return customer; }
      set
      {
        customer = value;
        // Setting null unbinds the view; the company options return only on the next profile load.
        View.SetDataBinding(value==null ? null : (SalesDocumentOptions) value.SalesDocumentOptions);
      }
    }
  }
}
