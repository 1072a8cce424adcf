/*
 * Gives the sales item grid of an invoice its own controller: CreateController makes an
 * InvoiceItemsController for this view, and Controller returns the base controller cast to that
 * type.
 */
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Documents;

namespace Alrato.Ff.App.UI.Documents
{
    /// <summary>
    /// Item grid of an invoice.
    /// </summary>
    public class InvoiceItemsControl : SalesItemsControl, IInvoiceItemsView
    {
        protected override ControlControllerBase CreateController()
        {
            return new InvoiceItemsController(this);
        }

        public new InvoiceItemsController Controller
        {
            get { return (InvoiceItemsController) base.Controller; }
        }
    }
}
