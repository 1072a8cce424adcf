/*
 * Connects a payment terms list to its editor: OnLoad subscribes to the list's activation event,
 * and each activated PaymentTerms is passed to the editor's EditPaymentTerms.
 */
using System;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.App.Logic.Shared;

namespace Alrato.Ff.App.Logic.Settings
{
  public class PaymentTermsController : ControlControllerBase
  {
    /// <summary>
    /// Gets the underlying view.
    /// </summary>
    public IPaymentTermsView View { get { return (IPaymentTermsView) base.View; } }

    public PaymentTermsController(IPaymentTermsView view) : base(view) {}

    public override void OnLoad(EventArgs e)
    {
      View.List.PaymentTermsActivate += List_OnPaymentTermsActivate;
      base.OnLoad(e);
    }

    /// <summary>
    /// Hands the activated terms to the editor, which binds them to its view.
    /// </summary>
    private void List_OnPaymentTermsActivate(PaymentTerms paymentTerms)
    {
      View.Editor.EditPaymentTerms(paymentTerms);
    }
  }
}
