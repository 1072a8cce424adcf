/*
 * Typed controller for the item grid of credit notes, built on the sales item logic.
 */
namespace Alrato.Ff.App.Logic.Documents
{
    public class CreditNoteItemsController : SalesItemsController
    {
        public CreditNoteItemsController(ICreditNoteItemsView view)
            : base(view)
        {
        }

        /// <summary>
        /// Hides the base View so callers get the credit-note view type without casting.
        /// </summary>
        public new ICreditNoteItemsView View
        {
            get { return (ICreditNoteItemsView) base.View; }
        }
    }
}
