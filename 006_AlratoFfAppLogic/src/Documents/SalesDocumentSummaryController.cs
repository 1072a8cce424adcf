using Alrato.Ff.App.Api;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Services;

namespace Alrato.Ff.App.Logic.Documents
{
    /// <summary>
    /// Controller for the <see cref="ISalesDocumentSummaryView"/>.
    /// </summary>
    public class SalesDocumentSummaryController : ControlControllerBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SalesDocumentSummaryController"/> class.
        /// </summary>
        /// <param name="view">The summary view.</param>
        public SalesDocumentSummaryController(ISalesDocumentSummaryView view)
            : base(view)
        {
        }

        /// <summary>
        /// Gets the summary view.
        /// </summary>
        public ISalesDocumentSummaryView View
        {
            get { return (ISalesDocumentSummaryView) base.View; }
        }

        /// <summary>
        /// Kept so OnDiscountChanged can write to the document most recently shown; it is null when
        /// no document is loaded.
        /// </summary>
        private SalesDocument currentDocument;

        /// <summary>
        /// Call this method after a document is loaded, to update the forms summary.
        /// </summary>
        /// <param name="document">The current document loaded.</param>
        public void LoadDocument(SalesDocument document)
        {
            currentDocument = document;

            // mark the summary as readonly, if
            //  - there is no document loaded
            //  - the loaded document is locked
            View.SetLocked(document == null || document.IsLocked);

            // With no document every total shows as zero and the currency format is left
            // unchanged.
            if (document == null)
            {
                View.ShowNet(0, 0, 0, 0, 0);
                return;
            }

            // The currency format is set before the totals are shown, so the amounts display in
            // the document's currency.
            View.SetCurrencyFormat(document.Currency.FormatString, document.Currency.EditMask);

            // update the view, show breakdown for net priced by default
            if (currentDocument.VatMode == Alrato.Ff.Core.Entities.VatMode.Net)
            {
                // Net mode shows the full breakdown from net before discount through VAT to the
                // gross total.
                View.ShowNet(
                    document.NetTotalBeforeDiscount, 
                    document.Discount, 
                    currentDocument.NetTotal, 
                    currentDocument.VatTotal, 
                    currentDocument.GrossTotal);
            }
            else if (currentDocument.VatMode == Alrato.Ff.Core.Entities.VatMode.Gross)
            {
                View.ShowGross(
                    document.GrossTotalBeforeDiscount, 
                    document.Discount,
                    currentDocument.GrossTotal, 
                    currentDocument.VatTotal);
            }
            else
            {
                // Any mode other than Net or Gross shows gross amounts with no VAT line.
                View.ShowNoVat(
                    document.GrossTotalBeforeDiscount, 
                    document.Discount, 
                    currentDocument.GrossTotal);
            }
        }

        /// <summary>
        /// Called when the discount has chanced in the view, and allows this controller to exectue any actions based on
        /// the new discount, like calculating net and gross without discount.
        /// </summary>
        /// <param name="discount">The new discount percent.</param>
        public void OnDiscountChanged(decimal discount)
        {
            // A discount change with no document loaded is ignored.
            if (currentDocument != null)
            {
                currentDocument.Discount = discount;
            }
        }
    }
}
