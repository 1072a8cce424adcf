using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Documents;

namespace Alrato.Ff.App.UI.Documents
{
    /// <summary>
    /// The credit note editor: a sales document (made from an invoice, whose lines it carries with
    /// the opposite sign) with the tools, fields, lines and totals of every sales document.
    /// </summary>
    public class CreditNoteControl : SalesDocumentControl, ICreditNoteView
    {
        public CreditNoteControl()
        {
            FieldTable.AddFiller(this.fields);
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new CreditNoteController(this);
        }

        public new CreditNoteController Controller
        {
            get { return (CreditNoteController) base.Controller; }
        }

        #endregion

        #region ICreditNoteView

        public new CreditNoteItemsController Items
        {
            get { return (CreditNoteItemsController) base.Items; }
        }

        #endregion

        protected override ItemsControl CreateItemsView()
        {
            return new CreditNoteItemsControl();
        }
    }
}
