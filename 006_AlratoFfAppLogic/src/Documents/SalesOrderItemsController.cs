using Alrato.Ff.App.Api;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.Documents
{
    /// <summary>
    /// Controller for an <see cref="ISalesOrderItemsView"/>.
    /// </summary>
    public class SalesOrderItemsController : SalesItemsController
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SalesOrderItemsController"/> class.
        /// </summary>
        /// <param name="view">The view.</param>
        public SalesOrderItemsController(ISalesOrderItemsView view)
            : base(view)
        {

        }

        /// <summary>
        /// Gets the view for this controller.
        /// </summary>
        public new ISalesOrderItemsView View
        {
            // The cast holds because the constructor only accepts an ISalesOrderItemsView.
            get { return (ISalesOrderItemsView) base.View; }
        }
    }
}
