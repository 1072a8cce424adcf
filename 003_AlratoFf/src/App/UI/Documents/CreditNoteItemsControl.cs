/*
 * Item grid for credit notes: a SalesItemsControl whose controller is a CreditNoteItemsController,
 * which Controller returns already cast to that type.
 */
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Documents;

namespace Alrato.Ff.App.UI.Documents
{
    /// <summary>
    /// Item grid of a credit note.
    /// </summary>
    public class CreditNoteItemsControl : SalesItemsControl, ICreditNoteItemsView
    {
        protected override ControlControllerBase CreateController()
        {
            return new CreditNoteItemsController(this);
        }

        public new CreditNoteItemsController Controller
        {
            get { return (CreditNoteItemsController) base.Controller; }
        }
    }
}
