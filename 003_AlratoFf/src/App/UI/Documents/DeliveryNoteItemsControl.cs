/*
 * Item grid for a delivery note that creates a DeliveryNoteItemsController with itself as the view
 * and exposes it through a typed Controller property.
 */
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Documents;

namespace Alrato.Ff.App.UI.Documents
{
    /// <summary>
    /// Item grid of a delivery note (no prices).
    /// </summary>
    public class DeliveryNoteItemsControl : ItemsControl, IDeliveryNoteItemsView
    {
        protected override ControlControllerBase CreateController()
        {
            return new DeliveryNoteItemsController(this);
        }

        public new DeliveryNoteItemsController Controller
        {
            // The cast holds only while the base controller is the DeliveryNoteItemsController
            // made in CreateController.
            get { return (DeliveryNoteItemsController) base.Controller; }
        }
    }
}
