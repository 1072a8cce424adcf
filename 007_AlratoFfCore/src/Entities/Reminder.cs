/*
 * Builds a customer reminder from open account entries, keeping one ReminderItem per entry and
 * rolling up claim, interest and fees. UseJournalEntries replaces the entry list and recalculates
 * once, with automatic recalculation suspended meanwhile. Later changes to AccountEntries, Date,
 * Terms or Customer recalculate through the property-change hooks; a Customer change reloads the
 * customer's overdue open entries. Terms must be a snapshot, and its messages, fee, layout and
 * email template drive the reminder.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using DataObjects.NET;
using DataObjects.NET.Attributes;
using Alrato.Data.Entities;
using Alrato.Ff.Core.Services;
using Alrato.Ff.Core.Exceptions;

#endregion

namespace Alrato.Ff.Core.Entities
{
	/// <summary>
	/// Summary description for Reminder.
	/// </summary>
	public abstract class Reminder : Document, IAccountEntry
	{
        /// <summary>
        /// Set only while UseJournalEntries rebuilds AccountEntries, so the Clear and each Add do
        /// not each trigger Recalculate through OnPropertyContentChanged.
        /// </summary>
        private bool disableAutoRecalculation;

        #region Persistent Properties

        [ItemType(typeof (ReminderItem)),
        Contained,
        PairTo(typeof (ReminderItem), "Reminder")]
        public abstract DataObjectCollection<ReminderItem> Items { get; }

        [ItemType(typeof(IAccountEntry))]
        public abstract DataObjectCollection<IAccountEntry> AccountEntries { get; }

        [Nullable(false)]
        [BlockDeletion]
        public abstract ReminderTerms Terms { get; set; }

        [Nullable(false), BlockDeletion]
        public abstract Currency Currency { get; set; }

        [SelfReferenceAllowed]
        public abstract IAccountEntry ClosingEntry { get; }

        [PairTo(typeof(IAccountEntry), "ClosingEntry")]
        public abstract DataObjectCollection<IAccountEntry> ClosedEntries { get; }

        public abstract AccountEntryStatus AccountStatus { get; }

        [PairTo(typeof(Reminder), "AccountEntries")]
        public abstract DataObjectCollection<Reminder> Reminders { get; }

        public abstract decimal Claim { get; }

        public abstract decimal Interest { get; }

        public abstract decimal TotalFees { get; }

        public abstract decimal TotalInterest { get; }

        public abstract decimal TotalClaim { get; }

        public abstract decimal AccountAmount { get; }

        [NotPersistent]
        public virtual string ClosingEntriesNames
        {
            get { return Session.GetService<AccountService>().GetClosingEntriesNames(this); }
        }

        [NotPersistent]
        public virtual Reminder LastReminder
        {
            get { return Session.GetService<AccountService>().GetLastReminder(this); }
        }

        #endregion

        public virtual void SetClosingItem(IAccountEntry closingEntry)
        {
            SetProtectedProperty("ClosingEntry", closingEntry);
        }

        #region Calculated properties

        /// <summary>
        /// Null when the terms give no credit days; with 14 days credit the due date is Date plus
        /// 14 days.
        /// </summary>
        [NotPersistent]
        public virtual DateTime? DateDue
        {
            get
            {
                if (!Terms.DaysCredit.HasValue)
                    return null;
                return Date.AddDays(Terms.DaysCredit.Value);
            }
        }

        #endregion

        #region OnCreate & co.

        protected virtual void OnCreate(CompanyProfile companyProfile)
        {
            OnCreate(companyProfile, companyProfile.DefaultReminderTerms.NumberSeries);
        }

        protected override string GetDefaultMessage1(Customer customer)
        {
            return Terms == null ? string.Empty : Terms.Message1;
        }

        protected override string GetDefaultMessage2(Customer customer)
        {
            return Terms == null ? string.Empty : Terms.Message2;
        }

        /// <summary>
        /// Terms and Currency come from the company profile before the base document is created: a
        /// snapshot of the default reminder terms and the base currency.
        /// </summary>
        protected override void OnCreate(CompanyProfile companyProfile, NumberSeries numberSeries)
        {
            if (companyProfile == null)
                throw new ArgumentNullException("companyProfile");

            Terms = companyProfile.DefaultReminderTerms.GetSnapshot();
            Currency = companyProfile.BaseCurrency;

            base.OnCreate(companyProfile, numberSeries);
        }

        protected virtual void OnCreate(Customer customer, ReminderTerms terms, IEnumerable<IAccountEntry> journalEntries)
        {
            if (customer == null)
                throw new ArgumentNullException("customer");

            if (journalEntries == null)
                throw new ArgumentNullException("journalEntries");

            // Customer and Terms are set before the entries, so UseJournalEntries runs last and
            // the given entries replace any chosen when the Customer changes.
            OnCreate(customer.CompanyProfile);
            Customer = customer;
            Terms = terms.GetSnapshot();

            UseJournalEntries(journalEntries);
        }

        /// <summary>
        /// Clears <see cref="AccountEntries"/> and adds <paramref name="journalEntries"/> to them.
        /// Recalculates the amounts of this reminder.
        /// </summary>
        public virtual void UseJournalEntries(IEnumerable<IAccountEntry> journalEntries)
        {
            disableAutoRecalculation = true;
            try
            {
                AccountEntries.Clear();
                foreach (IAccountEntry entry in journalEntries)
                    AccountEntries.Add(entry);
                // Runs inside the try, so the flag is reset in finally even if recalculation
                // throws.
                Recalculate();
            } finally
            {
                disableAutoRecalculation = false;
            }
        }

        #endregion

        /// <summary>
        /// Rejects locked reminders. Each account entry must belong to the reminder's customer; an
        /// entry with a matching item has that item recalculated, and an entry without one gets a
        /// new item. Items whose entry is no longer listed are deleted.
        /// </summary>
        public virtual void Recalculate()
        {
            if (IsLocked)
                throw new ObjectIsLockedException(this);

            List<long> unneededItems = new List<long>(Items.GetIDs());

            decimal totalInterest = 0, claim = 0, interestOf = 0, totalFee = 0;

            foreach (IAccountEntry entry in AccountEntries)
            {
                if (entry.Customer != Customer)
                    throw new InvalidOperationException("Cannot remind a journal item that belongs to another customer");

                ReminderItem item = FindItem(entry);

                if (item == null)
                {
                    item = Create.ReminderItem(this, entry);
                }
                else
                {
                    unneededItems.Remove(item.ID);
                    item.Calculate();
                }

                totalInterest += item.Interest;
                totalFee += item.Fee;
                claim += item.Claim;

                // Interest already charged by an earlier reminder being reminded again is
                // collected apart, so it is not counted twice in this reminder's own interest.
                if (item.AccountEntry is Reminder)
                    interestOf += ((Reminder) item.AccountEntry).Interest;
            }

            // Any ID still in the list belongs to an item with no matching account entry.
            Session.RemoveObjects(unneededItems.ToArray());

            saveCalculatedValues(totalInterest, interestOf, claim, totalFee);
        }

        private ReminderItem FindItem(IAccountEntry accountEntry)
        {
            foreach (ReminderItem item in Items)
            {
                if (item.AccountEntry == accountEntry)
                    return item;
            }
            return null;
        }

        /// <summary>
        /// Order matters: AccountAmount reads the Interest just set, and TotalClaim reads TotalFees
        /// and TotalInterest just set. For example, item interest 10 of which 4 came from an
        /// earlier reminder, item fees 5, terms fee 3 and claim 100 give Interest 6, AccountAmount
        /// 9, TotalFees 8 and TotalClaim 118.
        /// </summary>
        private void saveCalculatedValues(decimal interest, decimal oldInterest, decimal claim, decimal oldFees)
        {
            SetProtectedProperty("Claim", claim);
            SetProtectedProperty("Interest", interest - oldInterest);
            SetProtectedProperty("AccountAmount", Terms.Fee + Interest);
            SetProtectedProperty("TotalFees", oldFees + Terms.Fee);
            SetProtectedProperty("TotalInterest", interest);
            SetProtectedProperty("TotalClaim", claim + TotalFees + TotalInterest);
        }

        public override DocumentLayout GetDefaultDocumentLayout(Customer customer)
        {
            return Terms.Layout;
        }

        public override EmailTemplate GetDefaultEmailTemplate(Customer customer)
        {
            return Terms.EmailTemplate;
        }

        /// <summary>
        /// Any content change to AccountEntries outside UseJournalEntries triggers a full
        /// recalculation.
        /// </summary>
        protected override void OnPropertyContentChanged(string name, Culture culture, object value)
        {
            if (name == "AccountEntries" && !disableAutoRecalculation)
                Recalculate();
            base.OnPropertyContentChanged(name, culture, value);
        }

        /// <summary>
        /// The check runs before the base handler, so a null Date is never stored.
        /// </summary>
        protected override void OnSetProperty(string name, Culture culture, object value)
        {
            if (name == "Date" && value == null)
                throw new InvalidOperationException("Date cannot be null on a reminder");
            base.OnSetProperty(name, culture, value);
        }

        protected override void OnPropertyChanged(string name, Culture culture, object value)
        {
            if (name == "Date" || name == "Terms")
            {
                DateTime date = Date;

                if (Terms != null)
                    Recalculate();
            }

            // Reloads the entries from the customer's open entries, skipping invoices whose due
            // date (invoice date plus credit days) is today or later; a null customer leaves the
            // list empty.
            if (name == "Customer")
            {
                List<IAccountEntry> entries = new List<IAccountEntry>();

                if (Customer != null)
                    foreach (IAccountEntry entry in Session.GetService<AccountService>().GetOpenEntries(Customer))
                    {
                        Invoice invoice = entry as Invoice;

                        if (invoice != null && invoice.Date.AddDays(invoice.PaymentTerms.DaysCredit) >= DateTime.Today)
                            continue;
                        
                        entries.Add(entry);
                    }
                UseJournalEntries(entries);
            }

            // Only snapshot terms are accepted; their messages replace the reminder's, with null
            // stored as an empty string.
            if (name == "Terms" && value != null)
            {
                ReminderTerms terms = (ReminderTerms) value;

                if (!terms.IsSnapshot)
                    throw new InvalidOperationException("The reminder terms is not a snapshot");

                Message1 = terms.Message1 ?? string.Empty;
                Message2 = terms.Message2 ?? string.Empty;
            }

            base.OnPropertyChanged(name, culture, value);
        }

        /// <summary>
        /// Combines the terms name and the reminder number, separated by a comma.
        /// </summary>
        public override string Name
        {
            get { return Terms.Name + ", " + Number; }
        }

        /// <summary>
        /// Copying a reminder as an empty document is not supported and always throws.
        /// </summary>
        protected override Document CreateEmptyCopy(NumberSeries numberSeries, Type type)
        {
            throw new NotSupportedException();
        }
	}
}
