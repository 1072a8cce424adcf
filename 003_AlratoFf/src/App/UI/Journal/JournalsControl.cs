/*
 * Hosts four journal lists as tabs: documents, account entries, turnover and quotes. It exposes
 * the controllers of the first three pages so the area's own controller or its callers can reach
 * them. The quotes page's controller is not exposed here.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Journal;

namespace Alrato.Ff.App.UI.Journal
{
    /// <summary>
    /// The Journals area: the journals of documents, of the customers' accounts, of turnover and of
    /// quotes on tabs.
    /// </summary>
    public class JournalsControl : TabsControlBase, IJournalsView
    {
        private DocumentsJournalControl documentsJournalControl;
        private AccountEntriesControl accountEntriesControl;
        private TurnoverJournalControl turnoverJournalControl;
        private QuotesControl quotesControl;

        public JournalsControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new JournalsController(this);
        }

        public new JournalsController Controller
        {
            get { return (JournalsController) base.Controller; }
        }

        #endregion

        #region Pages

        /// <summary>
        /// Each property returns the page control's own controller, typed for that page.
        /// </summary>
        public AccountEntriesController AccountEntriesController
        {
            get { return accountEntriesControl.Controller; }
        }

        public TurnoverJournalController TurnoverController
        {
            get { return turnoverJournalControl.Controller; }
        }

        public DocumentsJournalController DocumentsController
        {
            get { return documentsJournalControl.Controller; }
        }


        #endregion

        /// <summary>
        /// The inherited tabControl is created and docked here. The four pages are then added in
        /// tab order: Documents, Account, Turnover, Quotes.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl = new TabControl();
            this.documentsJournalControl = new DocumentsJournalControl();
            this.accountEntriesControl = new AccountEntriesControl();
            this.turnoverJournalControl = new TurnoverJournalControl();
            this.quotesControl = new QuotesControl();
            this.SuspendLayout();
            this.tabControl.Name = "tabControl";
            this.tabControl.Dock = DockStyle.Fill;
            this.documentsJournalControl.Name = "documentsJournalControl";
            AddPage(this.documentsJournalControl, "Documents");
            this.accountEntriesControl.Name = "accountEntriesControl";
            AddPage(this.accountEntriesControl, "Account");
            this.turnoverJournalControl.Name = "turnoverJournalControl";
            AddPage(this.turnoverJournalControl, "Turnover");
            this.quotesControl.Name = "quotesControl";
            AddPage(this.quotesControl, "Quotes");
            this.Controls.Add(this.tabControl);
            this.Size = new Size(900, 600);
            this.Name = "JournalsControl";
            this.ResumeLayout(false);
        }
    }
}
