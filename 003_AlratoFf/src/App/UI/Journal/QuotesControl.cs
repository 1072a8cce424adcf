using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Journal;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Localization;

namespace Alrato.Ff.App.UI.Journal
{
    /// <summary>
    /// The journal of quotes (a page of the Journals area): date, number, status, customer and
    /// total, filtered by period, customer and quote status (open ones at first); the selected
    /// quotes printed or previewed, the journal printed or exported.
    /// </summary>
    public class QuotesControl : JournalControlBase, IQuotesView
    {
        public QuotesControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new QuotesController(this);
        }

        public new QuotesController Controller
        {
            get { return (QuotesController) base.Controller; }
        }

        #endregion

        private void InitializeComponent()
        {
            this.Name = "QuotesControl";
            AddTool("PrintPreview", "Preview selected");
            AddTool("Print", "Print selected");
            AddJournalTools();
            SetColumns(typeof(Quote),
                new[] { "Date", "Number", "QuoteStatus", "ValidUntil", "Customer.Number", "Customer.Name", "GrossTotal" },
                new[] { Strings.ExportJournalDate, Strings.ExportJournalDocumentNumber, Strings.ExportJournalStatus, "Valid until",
                    Strings.ExportJournalCustomerNumber, Strings.ExportJournalCustomerName, Strings.ExportJournalGrossTotal },
                "Customer.Number", "Customer.Name");
            SetFormat("N2", "GrossTotal");
            SetStatusFilter(typeof(QuotesStatus), Controller.EntryStatusFilter, value => Controller.EntryStatusFilter = (QuotesStatus?) value);
        }
    }
}
