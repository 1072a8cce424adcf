using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Exceptions;
using Alrato.Ff.Core.Services;

namespace Alrato.Ff.App.Logic.Settings
{
  /// <summary>
  /// Implements the controller for editing invoice options.
  /// </summary>
  public class InvoiceOptionsController : DocumentOptionsBaseController
  {
    /// <summary>
    /// Initializes a new instance of <see cref="InvoiceOptionsController"/> with the specified view.
    /// </summary>
    /// <param name="view">The controlled view.</param>
    public InvoiceOptionsController(IInvoiceOptionsView view)
      : base(view)
    {
      
    }

    /// <summary>
    /// Gets the underlying view.
    /// </summary>
    public IInvoiceOptionsView View { get { return (IInvoiceOptionsView) base.View; } }

    /// <summary>
    /// Payment terms and layouts load after the base e-mail templates, then options are bound.
    /// </summary>
    protected override void OnLoadCompanyProfile(CompanyProfile companyProfile)
    {
      base.OnLoadCompanyProfile(companyProfile);
      View.LoadPaymentTerms(companyProfile.PaymentTerms);
      View.LoadLayouts(companyProfile, DocumentLayoutTypes.InvoiceLayouts);
      View.SetDataBinding(Customer==null ? (DocumentOptionsBase) companyProfile.InvoiceOptions : Customer.InvoiceOptions);
    }

    protected override void OnCustomerSet()
    {
      View.SetDataBinding(Customer==null ? null : (DocumentOptionsBase) Customer.InvoiceOptions);
    }

    /// <summary>
    /// Activates the dialog for editing payment terms.
    /// </summary>
    public void ChangePaymentTerms()
    {
      // Settings are shown first so the document options view exists before it is activated.
      ShellController.ShowSettings();
      SettingsController sc = ShellController.View.SettingsController;
      IDocumentOptionsView doview = sc.View.DocumentOptions.View;
      sc.View.Activate(doview);
      // The payment terms page is opened only after its parent view is active.
      doview.ActivatePaymentTerms();
    }
  }
}
