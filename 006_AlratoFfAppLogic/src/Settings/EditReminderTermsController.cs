/*
 * Binds reminder terms to their editor. The constructor registers the document template functions,
 * and EditReminderTerms binds whichever terms it receives. On a company-profile load the view
 * first gets company data, reminder layouts and the formats of the base currency, and then the
 * base handler runs.
 */
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Exceptions;
using Alrato.Ff.Localization;
using Alrato.Ff.Core.Services;
using DataObjects.NET;

namespace Alrato.Ff.App.Logic.Settings
{
  public class EditReminderTermsController : ControlControllerBase
  {
    /// <summary>
    /// Gets the underlying view.
    /// </summary>
    public IEditReminderTermsView View { get { return (IEditReminderTermsView) base.View; } }

    /// <summary>
    /// Initializes a new instance of <see cref="EditReminderTermsController"/> with the specified view.
    /// </summary>
    /// <param name="view">The controlled view.</param>
    public EditReminderTermsController(IEditReminderTermsView view)
      : base(view)
    {
      foreach (string func in Core.Reporting.DocumentReportContext.GetDocumentFunctions()) {
        view.RegisterTemplateFunction(func, func);
      }
    }

    public virtual void EditReminderTerms(ReminderTerms reminderTerms)
    {
      View.SetDataBinding(reminderTerms);
    }

    protected override void OnLoadCompanyProfile(CompanyProfile companyProfile)
    {
      View.LoadCompanyProfileData(companyProfile);
      View.LoadDocumentLayouts(companyProfile, DocumentLayoutTypes.ReminderLayouts);
      Currency cur = companyProfile.BaseCurrency;
      // Amounts are shown and edited with the base currency's format string and both of its edit
      // masks.
      View.SetCurrencyFormat(cur.FormatString, cur.EditMask, cur.EditMaskDetailed);
      base.OnLoadCompanyProfile(companyProfile);
    }
  }
}
