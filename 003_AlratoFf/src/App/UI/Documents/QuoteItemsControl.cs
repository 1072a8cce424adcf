/*
 * Gives the sales item grid of a quote its own controller: CreateController makes a
 * QuoteItemsController, and Controller returns it typed.
 */
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Documents;

namespace Alrato.Ff.App.UI.Documents
{
    /// <summary>
    /// Item grid of a quote.
    /// </summary>
    public class QuoteItemsControl : SalesItemsControl, IQuoteItemsView
    {
        protected override ControlControllerBase CreateController()
        {
            return new QuoteItemsController(this);
        }

        public new QuoteItemsController Controller
        {
            get { return (QuoteItemsController) base.Controller; }
        }
    }
}
