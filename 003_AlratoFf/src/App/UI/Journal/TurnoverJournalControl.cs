/*
 * Lists the turnover-making entries through the shared journal base, with period, customer and
 * document-status filters. After each load it totals the net, VAT and gross turnover of every
 * listed entry into a label docked below the grid. The same TurnoverJournalController serves both
 * as this view's controller and as its documents-journal controller.
 */
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Journal;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Localization;

namespace Alrato.Ff.App.UI.Journal
{
    /// <summary>
    /// The turnover journal (the Journals area's Turnover page, a customer's Turnover tab): the
    /// entries that make turnover with their net, VAT and gross turnover, filtered by period,
    /// customer and status, with the sums of the listed entries below the list.
    /// </summary>
    public class TurnoverJournalControl : JournalControlBase, ITurnoverJournalView
    {
        private Label sums;

        public TurnoverJournalControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new TurnoverJournalController(this);
        }

        public new TurnoverJournalController Controller
        {
            get { return (TurnoverJournalController) base.Controller; }
        }

        /// <summary>
        /// The explicit interface member returns the same controller, so code that knows this view
        /// only as a documents journal still reaches the turnover controller.
        /// </summary>
        DocumentsJournalController IDocumentsJournalView.Controller
        {
            get { return Controller; }
        }

        #endregion

        /// <summary>
        /// The sums of the listed entries' net, VAT and gross turnover.
        /// </summary>
        protected override void OnItemsLoaded()
        {
            // The sums start at zero, so an empty list shows 0.00 for all three.
            decimal net = 0, vat = 0, gross = 0;
            // The entries are read inside a transaction on the grid's session, because their
            // turnover values come from the session-bound entities.
            Alrato.Data.Utils.ExecTransactionally(grid.Session, delegate
            {
                foreach (ITurnoverEntry entry in AllItems)
                {
                    net += entry.TurnoverNet;
                    vat += entry.TurnoverVat;
                    gross += entry.TurnoverGross;
                }
            });
            // Each total has two decimals in the current culture and follows its localized
            // caption, with the three pairs separated by spaces.
            sums.Text = string.Format("{0}: {1:N2}    {2}: {3:N2}    {4}: {5:N2}", Strings.ExportJournalNetTotal, net,
                Strings.ExportJournalVatTotal, vat, Strings.ExportJournalGrossTotal, gross);
        }

        private void InitializeComponent()
        {
            this.sums = new Label();
            this.sums.Name = "sums";
            this.sums.Dock = DockStyle.Bottom;
            this.sums.Height = 24;
            this.sums.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.Controls.Add(this.sums);
            this.Name = "TurnoverJournalControl";
            AddTool("PrintPreview", "Preview selected");
            AddTool("Print", "Print selected");
            AddJournalTools();
            SetColumns(typeof(ITurnoverEntry),
                new[] { "Date", "VoucherType", "Number", "Status", "Customer.Number", "Customer.Name", "TurnoverNet", "TurnoverVat", "TurnoverGross" },
                new[] { Strings.ExportJournalDate, Strings.ExportJournalDocumenType, Strings.ExportJournalDocumentNumber, Strings.ExportJournalStatus,
                    Strings.ExportJournalCustomerNumber, Strings.ExportJournalCustomerName, Strings.ExportJournalNetTotal, Strings.ExportJournalVatTotal, Strings.ExportJournalGrossTotal },
                "Customer.Number", "Customer.Name");
            SetFormat("N2", "TurnoverNet", "TurnoverVat", "TurnoverGross");
            SetStatusFilter(typeof(DocumentStatus), Controller.DocumentStatus, value => Controller.DocumentStatus = (DocumentStatus?) value);
        }
    }
}
