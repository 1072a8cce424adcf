using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Journal;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Localization;

namespace Alrato.Ff.App.UI.Journal
{
    /// <summary>
    /// The customers' account (the Journals area's Account page, a customer's Account tab, the list
    /// of the payment window): invoices, reminders, payments and corrections with due date, status,
    /// last reminder, closing entries and amount, filtered by period, customer and account status
    /// (open ones at first); the selected entries closed, reopened, paid or reminded.
    /// </summary>
    public class AccountEntriesControl : JournalControlBase, IAccountEntriesView
    {
        public AccountEntriesControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new AccountEntriesController(this);
        }

        public new AccountEntriesController Controller
        {
            get { return (AccountEntriesController) base.Controller; }
        }

        #endregion

        private void InitializeComponent()
        {
            this.Name = "AccountEntriesControl";
            AddTool("RegisterPayment", "Register payment");
            AddTool("CloseSelectedItems", "Close");
            AddTool("ReopenSelectdItem", "Reopen");
            AddTool("CreateReminders", "Create reminders");
            AddJournalTools();
            SetColumns(typeof(IAccountEntry),
                new[] { "Date", "VoucherType", "Number", "DateDue", "AccountStatus", "Customer.Number", "Customer.Name", "LastReminder.Name", "ClosingEntriesNames", "AccountAmount" },
                new[] { Strings.ExportJournalDate, Strings.ExportJournalDocumenType, Strings.ExportJournalDocumentNumber, Strings.ExportJournalDateDue, Strings.ExportJournalStatus,
                    Strings.ExportJournalCustomerNumber, Strings.ExportJournalCustomerName, Strings.ExportJournalReminder, Strings.ExportJournalClosingEntries, Strings.ExportJournalGrossTotal },
                "Customer.Number", "Customer.Name");
            SetFormat("N2", "AccountAmount");
            SetStatusFilter(typeof(AccountEntryStatus), Controller.EntryStatusFilter, value => Controller.EntryStatusFilter = (AccountEntryStatus?) value);
        }
    }
}
