using Alrato.Ff.App.Api;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Services;

namespace Alrato.Ff.App.Logic.Documents
{
    /// <summary>
    /// Controller for the <see cref="ISalesDocumentVatSummaryView"/>.
    /// </summary>
    public class SalesDocumentVatSummaryController : ControlControllerBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SalesDocumentVatSummaryController"/> class.
        /// </summary>
        /// <param name="view">The view.</param>
        public SalesDocumentVatSummaryController(ISalesDocumentVatSummaryView view)
            : base(view)
        {

        }

        /// <summary>
        /// Gets the VAT summary view.
        /// </summary>
        public ISalesDocumentVatSummaryView View
        {
            get { return (ISalesDocumentVatSummaryView)base.View; }
        }

        /// <summary>
        /// Loades the specified sales document.
        /// </summary>
        /// <param name="salesDocument">The sales document.</param>
        public void LoadDocument(SalesDocument salesDocument)
        {
            // With no document the view is cleared, so no VAT lines from the previous document
            // stay on screen.
            if (salesDocument == null)
            {
                View.Clear();
                return;
            }

            View.Show(salesDocument.VatSpecification);
        }
    }
}
