using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Documents;

namespace Alrato.Ff.App.UI.Documents
{
    /// <summary>
    /// Item grid of a sales order.
    /// </summary>
    public class SalesOrderItemsControl : SalesItemsControl, ISalesOrderItemsView
    {
        /// <summary>
        /// The Controller property below casts to this controller type, so the two must match.
        /// </summary>
        protected override ControlControllerBase CreateController()
        {
            return new SalesOrderItemsController(this);
        }

        public new SalesOrderItemsController Controller
        {
            get { return (SalesOrderItemsController) base.Controller; }
        }
    }
}
