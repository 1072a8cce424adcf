using Alrato.Ff.App.Api;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Services;

namespace Alrato.Ff.App.Logic.Documents
{
    /// <summary>
    /// Controller for an <see cref="IInvoiceItemsView"/>.
    /// </summary>
    public class InvoiceItemsController : SalesItemsController
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InvoiceItemsController"/> class.
        /// </summary>
        /// <param name="view">The view.</param>
        public InvoiceItemsController(IInvoiceItemsView view) : base(view)
        {
        }

        /// <summary>
        /// Gets the view for this controller.
        /// </summary>
        public new IInvoiceItemsView View
        {
            // The cast holds because the constructor only accepts an IInvoiceItemsView.
            get { return (IInvoiceItemsView)base.View; }
        }
    }
}
