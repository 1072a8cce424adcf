/*
 * Shows a reminder's header, its reminded vouchers in a read-only grid and four read-only totals
 * beside it. SetDataBinding copies the totals from the reminder and matches its terms by name
 * against the company's terms, so LoadCompanyProfileRelatedLists must fill the list first for a
 * match to be found. Only a user's choice of terms goes to ReminderTermsSelected, and the grid has
 * its own ReminderItemsController, reached through Items.
 */
using System;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Documents;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.UI.Documents
{
    /// <summary>
    /// The reminder editor: a document whose lines are the overdue vouchers it reminds of (made in
    /// the Journals area; New only says so), its reminder terms and its totals (claim, fees,
    /// interest and the total claimed) in the reminder's currency.
    /// </summary>
    public class ReminderControl : DocumentControl, IReminderView
    {
        private ReminderItemsControl items;
        private TableLayoutPanel totals;
        private AmountEditor claim;
        private AmountEditor fees;
        private AmountEditor interest;
        private AmountEditor total;
        private ComboBox terms;
        /// <summary>
        /// Above zero while the view fills or selects terms itself, so only the user's choice
        /// reaches the controller.
        /// </summary>
        private int loadingTerms;

        public ReminderControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new ReminderController(this);
        }

        public new ReminderController Controller
        {
            get { return (ReminderController) base.Controller; }
        }

        #endregion

        #region IReminderView

        public ReminderItemsController Items
        {
            get { return items.Controller; }
        }

        public void SetCurrencyFormat(string formatString, string editMask)
        {
            // Claim, fees, interest and total all take the same currency format.
            foreach (AmountEditor editor in new[] { claim, fees, interest, total })
                editor.SetFormat(formatString);
        }

        #endregion

        public override void SetDataBinding(Voucher voucher)
        {
            base.SetDataBinding(voucher);
            var reminder = voucher as Reminder;
            // The totals are assigned, not bound, so they change on screen only when
            // SetDataBinding runs again; without a reminder all four are emptied.
            claim.Amount = reminder == null ? (decimal?) null : reminder.Claim;
            fees.Amount = reminder == null ? (decimal?) null : reminder.TotalFees;
            interest.Amount = reminder == null ? (decimal?) null : reminder.TotalInterest;
            total.Amount = reminder == null ? (decimal?) null : reminder.TotalClaim;
            loadingTerms++;
            try
            {
                // Cleared first so a reminder without terms, or with terms not in the list, shows
                // none; a match is by name, not by object.
                terms.SelectedItem = null;
                if (reminder != null && reminder.Terms != null)
                    foreach (ReminderTerms item in terms.Items)
                        if (item.Name == reminder.Terms.Name)
                            terms.SelectedItem = item;
            }
            finally
            {
                loadingTerms--;
            }
        }

        public override void LoadCompanyProfileRelatedLists(CompanyProfile companyProfile)
        {
            base.LoadCompanyProfileRelatedLists(companyProfile);
            loadingTerms++;
            try
            {
                // Refilled from scratch; the reminder's own terms are picked from it in
                // SetDataBinding.
                terms.Items.Clear();
                foreach (ReminderTerms item in companyProfile.ReminderTerms)
                    terms.Items.Add(item);
            }
            finally
            {
                loadingTerms--;
            }
        }

        /// <summary>
        /// The terms join the header fields; the totals table is docked at the right with a fixed
        /// width of 260 and the item grid fills the body.
        /// </summary>
        private void InitializeComponent()
        {
            this.items = new ReminderItemsControl();
            this.totals = CreateFieldTable();
            this.claim = new AmountEditor("claim");
            this.fees = new AmountEditor("fees");
            this.interest = new AmountEditor("interest");
            this.total = new AmountEditor("total");
            this.terms = new ComboBox();
            this.terms.Name = "terms";
            this.terms.DropDownStyle = ComboBoxStyle.DropDownList;
            this.terms.DisplayMember = "Name";
            this.terms.SelectionChangeCommitted += (s, e) =>
            {
                if (loadingTerms == 0)
                    Controller.ReminderTermsSelected((ReminderTerms) terms.SelectedItem);
            };
            AddField(this.fields, "Reminder terms", this.terms);
            FieldTable.AddFiller(this.fields);
            this.totals.Name = "totals";
            this.totals.Dock = DockStyle.Right;
            this.totals.AutoSize = false;
            this.totals.Width = 260;
            foreach (AmountEditor editor in new[] { claim, fees, interest, total })
            {
                editor.ReadOnly = true;
                editor.Dock = DockStyle.Fill;
            }
            AddField(this.totals, "Claim", this.claim);
            AddField(this.totals, "Fees", this.fees);
            AddField(this.totals, "Interest", this.interest);
            AddField(this.totals, "Total", this.total);
            FieldTable.AddFiller(this.totals);
            this.items.Name = "items";
            this.items.Dock = DockStyle.Fill;
            this.body.Controls.Add(this.items);
            this.body.Controls.Add(this.totals);
        }
    }
}
