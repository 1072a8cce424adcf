using Alrato.Ff.Core.Services;

namespace Alrato.Ff.App.Logic.Journal
{
    /// <summary>
    /// Controller for the <see cref="IJournalsView"/>.
    /// </summary>
    public class JournalsController : ControlControllerBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="JournalsController"/> class.
        /// </summary>
        /// <param name="view">The view; must be of the type <see cref="IJournalsView"/></param>
        public JournalsController(IJournalsView view)
            : base(view)
        {
        }

        /// <summary>
        /// Gets the object <see cref="IJournalsView"/> interface for this controller.
        /// </summary>
        public new IJournalsView View
        {
            get { return (IJournalsView)base.View; }
        }
    }
}
