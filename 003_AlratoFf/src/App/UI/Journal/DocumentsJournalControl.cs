using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Journal;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Localization;

namespace Alrato.Ff.App.UI.Journal
{
    /// <summary>
    /// The journal of documents (the Journals area's Documents page, a customer's Journal tab):
    /// date, type, number, status, customer and totals, filtered by period, customer and status;
    /// the selected documents printed or previewed, the journal printed or exported.
    /// </summary>
    public class DocumentsJournalControl : JournalControlBase, IDocumentsJournalView
    {
        public DocumentsJournalControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new DocumentsJournalController(this);
        }

        public new DocumentsJournalController Controller
        {
            get { return (DocumentsJournalController) base.Controller; }
        }

        #endregion

        private void InitializeComponent()
        {
            this.Name = "DocumentsJournalControl";
            AddTool("PrintPreview", "Preview selected");
            AddTool("Print", "Print selected");
            AddJournalTools();
            SetColumns(typeof(Document),
                new[] { "Date", "VoucherType", "Number", "Status", "Customer.Number", "Customer.Name", "NetTotal", "VatTotal", "GrossTotal" },
                new[] { Strings.ExportJournalDate, Strings.ExportJournalDocumenType, Strings.ExportJournalDocumentNumber, Strings.ExportJournalStatus,
                    Strings.ExportJournalCustomerNumber, Strings.ExportJournalCustomerName, Strings.ExportJournalNetTotal, Strings.ExportJournalVatTotal, Strings.ExportJournalGrossTotal },
                "Customer.Number", "Customer.Name");
            SetFormat("N2", "NetTotal", "VatTotal", "GrossTotal");
            SetStatusFilter(typeof(DocumentStatus), Controller.DocumentStatus, value => Controller.DocumentStatus = (DocumentStatus?) value);
        }
    }
}
