using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Exceptions;
using Alrato.Ff.Localization;
using Alrato.Ff.Core.Services;

namespace Alrato.Ff.App.Logic.Settings
{
  /// <summary>
  /// Editor pane for one e-mail template; the list controller passes it the activated template.
  /// </summary>
  public class EditEmailTemplateController : ControlControllerBase
  {
    /// <summary>
    /// Gets the underlying view.
    /// </summary>
    public IEditEmailTemplateView View { get { return (IEditEmailTemplateView) base.View; } }

    /// <summary>
    /// Initializes a new instance of <see cref="EditEmailTemplateController"/> with the specified view.
    /// </summary>
    /// <param name="view">The controlled view.</param>
    public EditEmailTemplateController(IEditEmailTemplateView view)
      : base(view)
    {
      // Registers the document functions for use inside the e-mail template text.
      foreach (string func in Core.Reporting.DocumentReportContext.GetDocumentFunctions()) {
        view.RegisterTemplateFunction(func, func);
      }
    }

    public virtual void EditEmailTemplate(EmailTemplate EmailTemplate)
    {
      View.SetDataBinding(EmailTemplate);
    }
  }
}
