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
    public class JournalsControl : ControlBase, IJournalsView
    {
        private readonly List<TabPage> pages = new List<TabPage>();
        private TabControl tabControl;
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

        private void AddPage(Control view, string text)
        {
            var page = new TabPage(text);
            page.Name = view.Name;
            view.Dock = DockStyle.Fill;
            page.Controls.Add(view);
            pages.Add(page);
            tabControl.TabPages.Add(page);
        }

        private TabPage GetPage(IControlView view)
        {
            foreach (TabPage page in pages)
                if (view != null && page.Controls.Contains((Control) view))
                    return page;
            throw new ArgumentException("Not a valid view", "view");
        }

        #endregion

        #region ICompositeView

        public void Activate(IControlView view)
        {
            TabPage page = GetPage(view);
            if (!tabControl.TabPages.Contains(page))
                SetVisible(view, true);
            tabControl.SelectedTab = page;
        }

        public bool IsVisible(IControlView view)
        {
            return tabControl.TabPages.Contains(GetPage(view));
        }

        /// <summary>
        /// Hides or shows the page's tab, in its place among the others.
        /// </summary>
        public void SetVisible(IControlView view, bool visible)
        {
            TabPage page = GetPage(view);
            if (visible == tabControl.TabPages.Contains(page))
                return;
            if (!visible)
            {
                tabControl.TabPages.Remove(page);
                return;
            }
            int index = 0;
            foreach (TabPage other in pages)
            {
                if (other == page)
                    break;
                if (tabControl.TabPages.Contains(other))
                    index++;
            }
            tabControl.TabPages.Insert(index, page);
        }

        #endregion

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
