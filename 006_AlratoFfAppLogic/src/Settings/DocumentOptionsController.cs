/*
 * Exposes an IDocumentOptionsView through the shared controller base, typed, and adds no behavior
 * of its own.
 */
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.Settings
{
  public class DocumentOptionsController : ControlControllerBase
  {
    public DocumentOptionsController(IDocumentOptionsView view) : base(view) {}

    /// <summary>
    /// Gets the underlying view.
    /// </summary>
    public IDocumentOptionsView View { get { return (IDocumentOptionsView) base.View; } }
  }
}
