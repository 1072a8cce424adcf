/*
 * Adds nothing to the inherited document options editor but a QuoteOptionsController as its
 * controller, exposed through the typed Controller property.
 */
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Settings;

namespace Alrato.Ff.App.UI.Settings
{
    /// <summary>
    /// Default options of quotes: the shared document options.
    /// </summary>
    public class QuoteOptionsControl : DocumentOptionsBaseControl, IQuoteOptionsView
    {
        protected override ControlControllerBase CreateController()
        {
            return new QuoteOptionsController(this);
        }

        public new QuoteOptionsController Controller
        {
            get { return (QuoteOptionsController) base.Controller; }
        }
    }
}
