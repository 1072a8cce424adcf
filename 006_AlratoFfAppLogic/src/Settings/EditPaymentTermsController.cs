using System.Windows.Forms;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Exceptions;
using Alrato.Ff.Core.Services;
using Alrato.Ff.Localization;
using Alrato.Ff.Core.Reporting;
using static DataObjects.NET.Session;

namespace Alrato.Ff.App.Logic.Settings
{
  /// <summary>
  /// Editor pane for one payment terms record.
  /// </summary>
  public class EditPaymentTermsController : ControlControllerBase
  {
    /// <summary>
    /// Gets the underlying view.
    /// </summary>
    public IEditPaymentTermsView View { get { return (IEditPaymentTermsView) base.View; } }

    /// <summary>
    /// Initializes a new instance of <see cref="EditPaymentTermsController"/> with the specified view.
    /// </summary>
    /// <param name="view">The controlled view.</param>
    public EditPaymentTermsController(IEditPaymentTermsView view)
      : base(view)
    {
      // Payment terms use their own set of template functions, not the document functions the
      // other editors register.
      foreach (string func in DocumentReportContext.GetPaymentTermsFunctions()) {
        view.RegisterTemplateFunction(func, func);
      }
    }

    public virtual void EditPaymentTerms(PaymentTerms paymentTerms)
    {
      View.SetDataBinding(paymentTerms);
    }
  }
}
