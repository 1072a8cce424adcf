using System;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.App.Logic.Shared;

namespace Alrato.Ff.App.Logic.Settings
{
  /// <summary>
  /// Implements the controller for editing ReminderTerms.
  /// </summary>
  public class ReminderTermsController : ControlControllerBase
  {
    /// <summary>
    /// Initializes a new instance of <see cref="ReminderTermsController"/> with the specified view.
    /// </summary>
    /// <param name="view">The controlled view.</param>
    public ReminderTermsController(IReminderTermsView view) : base(view)
    {
    }

    /// <summary>
    /// Gets the underlying view.
    /// </summary>
    public IReminderTermsView View { get { return (IReminderTermsView) base.View; } }

    public override void OnLoad(EventArgs e)
    {
      // Wiring precedes the base load so activations raised during load reach the editor.
      View.List.ReminderTermsActivate += List_OnReminderTermsActivate;
      base.OnLoad(e);
    }

    private void List_OnReminderTermsActivate(ReminderTerms reminderTerms)
    {
      View.Editor.EditReminderTerms(reminderTerms);
    }
  }
}
