using System;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.App.Logic.Shared;

namespace Alrato.Ff.App.Logic.Settings
{
  /// <summary>
  /// Implements the controller for editing EmailTemplate records.
  /// </summary>
  public class EmailTemplateController : ControlControllerBase
  {
    /// <summary>
    /// Gets the underlying view.
    /// </summary>
    public IEmailTemplateView View { get { return (IEmailTemplateView) base.View; } }

    public EmailTemplateController(IEmailTemplateView view) : base(view) {}

    public override void OnLoad(EventArgs e)
    {
      // Wiring happens before the base load so activations raised during load reach the editor.
      View.List.EmailTemplateActivate += List_OnEmailTemplateActivate;
      base.OnLoad(e);
    }

    private void List_OnEmailTemplateActivate(EmailTemplate EmailTemplate)
    {
      View.Editor.EditEmailTemplate(EmailTemplate);
    }
  }
}
