/*
 * Typed controller for delivery note item grids using the general item logic.
 */
namespace Alrato.Ff.App.Logic.Documents
{
    public class DeliveryNoteItemsController : ItemsController
    {
        public DeliveryNoteItemsController(IDeliveryNoteItemsView view)
            : base(view)
        {
        }

        /// <summary>
        /// Hides the base View so callers get the delivery-note view type directly.
        /// </summary>
        public new IDeliveryNoteItemsView View
        {
            get { return (IDeliveryNoteItemsView) base.View; }
        }
    }
}
