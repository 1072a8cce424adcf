using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Exceptions;
using Alrato.Ff.Core.Services;

namespace Alrato.Ff.App.Logic.Settings
{
  /// <summary>
  /// Implements the controller for editing general company profile settings.
  /// </summary>
  public class GeneralController : ControlControllerBase
  {
    /// <summary>
    /// Initializes a new instance of <see cref="GeneralController"/> with the specified view.
    /// </summary>
    /// <param name="view">The controlled view.</param>
    public GeneralController(IGeneralView view) : base(view) {}

    /// <summary>
    /// Gets the underlying view.
    /// </summary>
    public IGeneralView View { get { return (IGeneralView) base.View; } }
  }
}
