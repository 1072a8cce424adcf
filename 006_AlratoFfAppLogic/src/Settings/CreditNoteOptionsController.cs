using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Exceptions;
using Alrato.Ff.Core.Services;

namespace Alrato.Ff.App.Logic.Settings
{
  /// <summary>
  /// Shared base for per-document option controllers; edits company options, or a customer's when
  /// Customer is set.
  /// </summary>
  public class DocumentOptionsBaseController : ControlControllerBase
  {
    private Customer customer;

    public DocumentOptionsBaseController(IDocumentOptionsBaseView view) : base(view) {
      // Every document template function is registered under its own name as both key and label.
      foreach (string func in Core.Reporting.DocumentReportContext.GetDocumentFunctions()) {
        view.RegisterTemplateFunction(func, func);
      }
    }

    public IDocumentOptionsBaseView View { get { return (IDocumentOptionsBaseView)base.View; } }

    protected override void OnLoadCompanyProfile(CompanyProfile companyProfile)
    {
      // The base runs first so the e-mail template list is loaded before derived controllers bind
      // options.
      base.OnLoadCompanyProfile(companyProfile);
      View.LoadEmailTemplates(companyProfile.EmailTemplates);
    }

    public void ChangeEmailTemplates()
    {
      ShellController.View.SettingsController.ActivateEmailTemplatesView();
    }

    public void ChangeLayouts()
    {
      ShellController.View.SettingsController.ActivateLayoutsView();
    }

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
        // Setting Customer rebinds the view at once through the derived override.
        OnCustomerSet();
      }
    }

    protected virtual void OnCustomerSet()
    {}
  }
  /// <summary>
  /// Implements the controller for editing credit note options.
  /// </summary>
  public class CreditNoteOptionsController : DocumentOptionsBaseController
  {
    /// <summary>
    /// Initializes a new instance of <see cref="CreditNoteOptionsController"/> with the specified view.
    /// </summary>
    /// <param name="view">The controlled view.</param>
    public CreditNoteOptionsController(ICreditNoteOptionsView view)
      : base(view)
    {
      
    }

    protected override void OnLoadCompanyProfile(CompanyProfile companyProfile)
    {
      base.OnLoadCompanyProfile(companyProfile);
      View.LoadLayouts(companyProfile, DocumentLayoutTypes.CreditNoteLayouts);
      // Binds to the customer's credit note options when a customer is set, otherwise to the
      // company's.
      View.SetDataBinding(Customer==null ? (DocumentOptionsBase) companyProfile.CreditNoteOptions : Customer.CreditNoteOptions);
    }

    protected override void OnCustomerSet()
    {
      // Clearing Customer unbinds the view instead of falling back to company options; a later
      // profile load rebinds them.
      View.SetDataBinding(Customer==null ? null : (DocumentOptionsBase) Customer.CreditNoteOptions);
    }
  }
}
