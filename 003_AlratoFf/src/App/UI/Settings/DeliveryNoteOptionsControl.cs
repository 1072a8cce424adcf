/*
 * The delivery-note tab of the document options page: it keeps every row, binding and handler of
 * DocumentOptionsBaseControl and only swaps in DeliveryNoteOptionsController as its controller.
 */
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Settings;

namespace Alrato.Ff.App.UI.Settings
{
    /// <summary>
    /// Default options of delivery notes: the shared document options.
    /// </summary>
    public class DeliveryNoteOptionsControl : DocumentOptionsBaseControl, IDeliveryNoteOptionsView
    {
        protected override ControlControllerBase CreateController()
        {
            return new DeliveryNoteOptionsController(this);
        }

        public new DeliveryNoteOptionsController Controller
        {
            get { return (DeliveryNoteOptionsController) base.Controller; }
        }
    }
}
