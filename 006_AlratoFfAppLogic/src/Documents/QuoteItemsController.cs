using Alrato.Ff.App.Api;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Services;

namespace Alrato.Ff.App.Logic.Documents
{
    /// <summary>
    /// Controller for an <see cref="IQuoteItemsView"/>.
    /// </summary>
    public class QuoteItemsController : SalesItemsController
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QuoteItemsController"/> class.
        /// </summary>
        /// <param name="view">The view.</param>
        public QuoteItemsController(IQuoteItemsView view)
            : base(view)
        {

        }

        /// <summary>
        /// Gets the view for this controller.
        /// </summary>
        public new IQuoteItemsView View
        {
            // The cast holds because the constructor only accepts an IQuoteItemsView.
            get { return (IQuoteItemsView) base.View; }
        }

    }
}
