using System;
using System.Text;
using System.Collections.Generic;

using DataObjects.NET;

using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Exceptions;

namespace Alrato.Ff.Core.Services
{
  /// <summary>
  /// Provides operations for a managing the <see cref="IAccountEntry">open items account</see> of a <see cref="Customer"/>.
  /// </summary>
  public abstract class AccountService : DataService
  {
    private CreationService Create {
      get { return Session.GetService<CreationService>(); }
    }

    /// <summary>
    /// Returns the list of <see cref="IAccountEntry">open items account</see> 
    /// registered on the specified <paramref name="customer"/>.
    /// </summary>
    /// <param name="customer">The customer to return account entries for.</param>
    /// <returns>The list of open account entries for the specified 
    /// <paramref name="customer"/>.</returns>
    public virtual List<IAccountEntry> GetOpenEntries(Customer customer)
    {
      if (ReferenceEquals(customer, null))
        throw new ArgumentNullException("customer");

      // Only entries whose status is open are kept. The initial capacity of 16 is only a sizing
      // hint.
      List<IAccountEntry> list = new List<IAccountEntry>(16);
      ((DataObjectCollection)customer.Journal).Reload();
      foreach (IAccountEntry e in customer.Journal)
        if (e.AccountStatus == AccountEntryStatus.Open)
          list.Add(e);

      return list;
    }

    /// <summary>
    /// <para>Closes the specified <see cref="IAccountEntry"/>.</para>
    /// 
    /// <para>The <see cref="IAccountEntry.Date"/> of the entry provided is used as the closing date
    /// for the <paramref name="entries"/>.</para>
    /// </summary>
    /// <param name="entries">The account entries to close.</param>
    /// <param name="allowCorrection">
    /// <para><see langword="true"/> if a correction should automatically be emitted on the difference between
    /// the provided <paramref name="entries"/> to ensure that the sum of <see cref="IAccountEntry.AccountAmount"/>
    /// for the <paramref name="entries"/> becomes zero.</para>
    /// 
    /// <para><see langword="false"/> if an exception should be thrown if a non-zero difference is
    /// detected.</para>
    /// </param>
    /// <exception cref="SumOfAccountEntriesNotZeroException">
    /// <paramref name="allowCorrection"/> is <see langword="false"/> and the account entries or newly 
    /// added <see cref="Correction"/> if <paramref name="allowCorrection"/> provided a non-zero 
    /// value for the closing.
    /// </exception>
    public virtual void CloseEntries(IEnumerable<IAccountEntry> entries, bool allowCorrection)
    {
      if (entries == null)
        throw new ArgumentNullException("entries");

      List<IAccountEntry> items = new List<IAccountEntry>(entries);
      // An empty sequence is rejected because there would be no entry to act as the closing item.
      if (items.Count == 0)
        throw new ArgumentNullException("entries");

      // The sum is taken before any correction is added, so the correction amount equals the full
      // difference. The sum also rejects entries that are not open or belong to different
      // customers, so those checks apply even when the difference is zero.
      if (SumOfAccountEntries(items, false) != 0)
        if (allowCorrection)
          items.Add(Session.GetService<CreationService>().Correction(items[0].Customer, SumOfAccountEntries(items, false)));
        else
          throw new SumOfAccountEntriesNotZeroException();

      // The closing entry is the latest-dated item, except that any non-invoice replaces an
      // invoice as the candidate regardless of date. Example: a payment dated on the 3rd and an
      // invoice dated on the 5th, payment listed second: the payment wins because the current
      // candidate is an invoice.
      IAccountEntry closing = items[0];
      foreach (var item in items)
        if (item.Date > closing.Date
          || ((closing is Invoice) && !(item is Invoice)))
        {
          closing = item;
        }

      // The closing entry is removed so it is passed once as the closing argument and not again
      // among the entries it closes.
      items.Remove(closing);

      CloseEntriesUnsafe(closing, items);
    }

    /// <summary>
    /// Performs the actual account closing operation form <see cref="CloseEntries"/>.
    /// </summary>
    /// <param name="closing">The entry that will close the specified <paramref name="closes"/> entries.</param>
    /// <param name="closes">The entries that will be closed by <paramref name="closing"/>.</param>
    /// <remarks>
    /// This <see langword="virtual"/> operation does not verify the state or integrity of the entries, 
    /// it unconditionally enforces the closing. The function is marked as unsafe since no checks are 
    /// perform on invariants.
    /// </remarks>
    internal virtual void CloseEntriesUnsafe(IAccountEntry closing, IEnumerable<IAccountEntry> closes)
    {
      // The closing entry points to itself, which makes it part of its own closed group alongside
      // the others.
      closing.SetClosingItem(closing);
      foreach (IAccountEntry entry in closes)
        entry.SetClosingItem(closing);
    }

    /// <summary>
    /// Cancels any existing <see cref="IAccountEntry.ClosingEntry"/> for the specified <paramref name="entry"/>.
    /// </summary>
    /// <param name="entry">The <see cref="IAccountEntry"/> to re-open.</param>
    /// <exception cref="AccountEntryIsClosedException">
    /// The <paramref name="entry"/> has no asspcated closing entry.
    /// </exception>
    public virtual void ReOpenAccountEntry(IAccountEntry entry)
    {
      if (ReferenceEquals(entry, null))
        throw new ArgumentNullException("entry");

      IAccountEntry closing = entry.ClosingEntry;
      // A missing closing entry means the entry is already open, so there is nothing to reopen.
      if (ReferenceEquals(closing, null))
        throw new AccountEntryIsClosedException();

      // The closed entries are copied first because clearing each closing item changes the
      // collection being enumerated. Every entry in the group is reopened, not only the one passed
      // in, including the closing entry itself.
      foreach (IAccountEntry closed in new List<IAccountEntry>(closing.ClosedEntries))
        closed.SetClosingItem(null);
    }

    /// <summary>
    /// Determines the sum of the specified <paramref name="entries"/> using their 
    /// <see cref="IAccountEntry.AccountAmount"/> property.
    /// </summary>
    /// <param name="entries">The entries to use for determineing the sum.</param>
    /// <param name="allowDifferentCustomers"> 
    /// <see langword="true"/> if the sum can include entries from different customers.
    /// </param>
    /// <returns>The sum of the specified <paramref name="entries"/>.</returns>
    /// <exception cref="AccountStatusIsNotOpenException">
    /// The <see cref="IAccountEntry.AccountStatus"/> for at least one entry in <paramref name="entries"/> 
    /// is not <see cref="AccountEntryStatus.Open"/>.  
    /// </exception>
    /// <exception cref="CustomerNotSameOnAllAccountEntries">
    /// <paramref name="allowDifferentCustomers"/> is <see langword="false"/> and at least one 
    /// element in <paramref name="entries"/> does not belongs to the same customer as the 
    /// other elements in <paramref name="entries"/>.
    /// </exception>
    public virtual decimal SumOfAccountEntries(IEnumerable<IAccountEntry> entries, 
      bool allowDifferentCustomers)
    {
      if (entries == null)
        throw new ArgumentNullException("entries");

      IAccountEntry lastAccountEntry = null;
      decimal total = 0;
      foreach (var entry in entries)
      {
        if (lastAccountEntry == null)
          lastAccountEntry = entry;

        if (entry.AccountStatus != AccountEntryStatus.Open)
          throw new AccountStatusIsNotOpenException();

        if (!allowDifferentCustomers && !ReferenceEquals(entry.Customer, lastAccountEntry.Customer))
          throw new CustomerNotSameOnAllAccountEntries();

        total += entry.AccountAmount;
      }

      return total;
    }

    /// <summary>
    /// Suggests a possible solution for paying the specified <paramref name="amount"/> by 
    /// using the open account entries of the specified <paramref name="customer"/>.
    /// </summary>
    /// <param name="customer">The customer to get open account entries from.</param>
    /// <param name="amount">The amount to suggest a payment for.</param>
    /// <returns>
    /// A list specifying all the <see cref="IAccountEntry">account entries</see> needed 
    /// to settle the requested <paramref name="amount"/>, or <see langword="null"/> if no 
    /// suitable combination could be found.
    /// </returns>
    public virtual List<DiscountSpecifiedAccountEntry> SuggestPayment(Customer customer, decimal amount)
    {
      if (ReferenceEquals(customer, null))
        throw new ArgumentNullException("customer");

      // A zero amount needs no entries, so an empty list is returned rather than null.
      if (amount == 0)
        return new List<DiscountSpecifiedAccountEntry>(0);

      List<IAccountEntry> openEntries = GetOpenEntries(customer);
      return SuggestPayment(openEntries, amount);
    }

    /// <summary>
    /// Suggests a possible solution for paying the specified <paramref name="amount"/> by 
    /// using the specified pool of <paramref name="entries"/>.
    /// </summary>
    /// <param name="entries">The entries to use for calculating the suggestion.</param>
    /// <param name="amount">The amount to suggest a payment for.</param>
    /// <returns>
    /// A list specifying all the <see cref="IAccountEntry">account entries</see> needed 
    /// to settle the requested <paramref name="amount"/>, or <see langword="null"/> if no 
    /// suitable combination could be found.
    /// </returns>
    public virtual List<DiscountSpecifiedAccountEntry> SuggestPayment(List<IAccountEntry> entries, decimal amount)
    {
      if (entries == null)
        throw new ArgumentNullException("entries");

      if (amount == 0)
        return new List<DiscountSpecifiedAccountEntry>(0);

      // The search is exponential: each entry yields up to three variants, so nine entries give up
      // to 27 variants and 2^27 subsets. With ten or more entries no search is made and null is
      // returned.
      if (entries.Count < 10)
      {
        #region Find matching set

        List<DiscountSpecifiedAccountEntry> suggestions 
          = new List<DiscountSpecifiedAccountEntry>(entries.Count * 2);

        // Each entry gets one variant with its cash discount, one with its rounding amount
        // negated, and one with no adjustment, so the search can match the amount with or without
        // these adjustments.
        foreach (var entry in entries)
        {
          var invoice = entry as Invoice;
          if (invoice != null && invoice.PaymentTerms.CashDiscount != 0)
            suggestions.Add(new DiscountSpecifiedAccountEntry(entry, invoice.PaymentTerms.CashDiscount));

          var salesDocument = entry as SalesDocument;
          if (salesDocument != null && salesDocument.RoundingAmount != 0)
            suggestions.Add(new DiscountSpecifiedAccountEntry(entry, -salesDocument.RoundingAmount));

          suggestions.Add(new DiscountSpecifiedAccountEntry(entry, 0));
        }

        List<List<DiscountSpecifiedAccountEntry>> list
          = CreatePowerSet<DiscountSpecifiedAccountEntry>(suggestions.ToArray());

        decimal paymentSum; int currentEntry;
        foreach (var items in list)
        {
          paymentSum = 0;

          var currentEntries = new List<IAccountEntry>(items.Count);
          // A subset that uses two variants of the same entry stops early, leaving the index below
          // the item count, so it is rejected by the check below.
          for (currentEntry = 0; currentEntry < items.Count; currentEntry++)
          {
            if (currentEntries.Contains(items[currentEntry].Entry))
              break;

            currentEntries.Add(items[currentEntry].Entry);
            paymentSum += items[currentEntry].NetAmount;
          }

          // The subsets are tried in power-set order, so the first exact match is returned, which
          // is not necessarily the one with the fewest entries. The empty subset never matches
          // because a zero amount returns earlier.
          if (paymentSum == amount && currentEntry == items.Count)
            return items;
        }

        #endregion
      }

      return null;
    }

    /// <summary>
    /// Creates a <a href="http://en.wikipedia.org/wiki/Power_set">Power Set</a> of all
    /// the elements in the specified <paramref name="source"/> array.
    /// </summary>
    /// <typeparam name="T">The type of the items in the set.</typeparam>
    /// <param name="source">The elements in the source.</param>
    /// <returns>The power set of the specified <paramref name="source"/>.</returns>
    public static List<List<T>> CreatePowerSet<T>(IList<T> source)
    {
      // The capacity is 2^n. For a source of 31 or more items the cast overflows, so callers must
      // keep the source small.
      List<List<T>> powerSet = new List<List<T>>((int)Math.Pow(2, source.Count));
      powerSet.Add(new List<T>());
      foreach (var currentItem in source)
      {
        // The count is captured before the loop so only the subsets that existed before this item
        // are doubled. Each pass doubles the list: 1, 2, 4, and so on.
        int count = powerSet.Count;
        for (int j = 0; j < count; j++)
          powerSet.Add(new List<T>(powerSet[j]) { currentItem });
      }
      return powerSet;
    }

    /// <summary>
    /// Gets the last <see cref="Reminder"/> to the specified <paramref name="entry"/>.
    /// </summary>
    /// <param name="entry">The entry to get the last reminder from.</param>
    /// <returns>
    /// The last <see cref="Reminder"/> to the specified <paramref name="entry"/> or 
    /// <see langword="null"/> if no reminders has been added to the entry.
    /// </returns>
    public virtual Reminder GetLastReminder(IAccountEntry entry)
    {
      if (ReferenceEquals(entry, null))
        throw new ArgumentNullException("entry");

      Reminder lastReminder = null;
      // When two reminders share the latest date, the first one enumerated is kept.
      foreach (Reminder reminder in entry.Reminders)
        if (ReferenceEquals(null, lastReminder) || reminder.Date > lastReminder.Date)
          lastReminder = reminder;

      return lastReminder;
    }

    /// <summary>
    /// Groups the specified <paramref name="items"/> on their customers and append them to a new 
    /// reminder on the specifed <paramref name="terms"/> starting the reminder today.
    /// </summary>
    /// <param name="items">The items to create the reminders for.</param>
    /// <param name="terms">The terms to lay down on the new reminders.</param>
    /// <returns>The created <see cref="Reminder"/> instances.</returns>
    public virtual List<Reminder> CreateReminders(IEnumerable<IAccountEntry> items, ReminderTerms terms)
    {
      return CreateReminders(items, DateTime.Today, terms);
    }

    /// <summary>
    /// Groups the specified <paramref name="items"/> on their customers and append them to a new 
    /// reminder on the specifed <paramref name="terms"/> starting at the specified 
    /// <paramref name="date"/>.
    /// </summary>
    /// <param name="items">The items to create the reminders for.</param>
    /// <param name="date">The date to set onto the reminder.</param>
    /// <param name="terms">The terms to lay down on the new reminders.</param>
    /// <returns>The created <see cref="Reminder"/> instances.</returns>
    public virtual List<Reminder> CreateReminders(IEnumerable<IAccountEntry> items, DateTime date,
      ReminderTerms terms)
    {
      Dictionary<Customer, List<IAccountEntry>> itemsByCustomer
        = new Dictionary<Customer, List<IAccountEntry>>(8);

      List<IAccountEntry> customerItems;
      Customer customer;
      foreach (IAccountEntry item in items)
      {
        // One entry that is not open aborts the whole batch before any reminder is created.
        if (item.AccountStatus != AccountEntryStatus.Open)
          throw new AccountStatusIsNotOpenException();

        customer = item.Customer;

        // Items are grouped by their customer instance, using the dictionary's default key
        // comparison.
        if (!itemsByCustomer.TryGetValue(customer, out customerItems))
          itemsByCustomer.Add(customer, customerItems = new List<IAccountEntry>(2));

        customerItems.Add(item);
      }

      List<Reminder> reminders = new List<Reminder>();
      foreach (KeyValuePair<Customer, List<IAccountEntry>> pair in itemsByCustomer)
        reminders.AddRange(CreateReminders(pair.Key, pair.Value, date, terms));

      return reminders;
    }

    /// <summary>
    /// Groups the specified <paramref name="items"/>, by their last reminder,
    /// and append them to new reminders on the specifed <paramref name="terms"/> starting at 
    /// the specified <paramref name="date"/>.
    /// </summary>
    /// <param name="customer">The customer to create the reminders for.</param>
    /// <param name="items">The items to create the reminders for.</param>
    /// <param name="date">The date to set onto the reminder.</param>
    /// <param name="terms">The terms to lay down on the new reminders.</param>
    /// <returns>The created <see cref="Reminder"/> instances.</returns>
    public virtual List<Reminder> CreateReminders(Customer customer, IEnumerable<IAccountEntry> items,
      DateTime date, ReminderTerms terms)
    {
      List<IAccountEntry> unresolved = new List<IAccountEntry>();
      Dictionary<Reminder, List<IAccountEntry>> resolved
        = new Dictionary<Reminder, List<IAccountEntry>>(8);

      List<IAccountEntry> reminderItems;
      foreach (IAccountEntry item in items)
      {
        if (!ReferenceEquals(item.Customer, customer))
          throw new CustomerNotSameOnAllAccountEntries();

        if (item.AccountStatus != AccountEntryStatus.Open)
          throw new AccountStatusIsNotOpenException();

        // An entry that is itself a reminder is grouped under itself, so a new reminder supersedes
        // it. Otherwise the entry is grouped under its most recent reminder.
        Reminder reminder = item as Reminder ?? item.LastReminder;
        if (!ReferenceEquals(reminder, null))
        {
          if (!resolved.TryGetValue(reminder, out reminderItems))
            resolved.Add(reminder, reminderItems = new List<IAccountEntry>(2));

          reminderItems.Add(item);
        }
        else
        {
          unresolved.Add(item);
        }
      }

      List<Reminder> reminders = new List<Reminder>();
      foreach (KeyValuePair<Reminder, List<IAccountEntry>> lastReminder in resolved)
      {
        reminderItems = lastReminder.Value;
        // The items of the earlier reminder are carried forward, so a follow-up reminder repeats
        // everything still listed on the previous one, without duplicates.
        foreach (ReminderItem item in lastReminder.Key.Items)
        {
          if (!reminderItems.Contains(item.AccountEntry))
            reminderItems.Add(item.AccountEntry);
        }

        if (!reminderItems.Contains(lastReminder.Key))
          reminderItems.Add(lastReminder.Key);

        // The index is decremented after each removal so that no entry is skipped. A negative
        // entry, such as a payment, dated between the earlier reminder and the new date is
        // attached to the first reminder group that matches it and is then removed from the
        // unresolved list.
        for (int i = 0; i < unresolved.Count; i++)
        {
          IAccountEntry entry = unresolved[i];
          if (entry.AccountAmount < 0 && entry.Date >= lastReminder.Key.Date && entry.Date <= date)
          {
            reminderItems.Add(entry);
            unresolved.RemoveAt(i--);
          }
        }

        Reminder newReminder = Create.Reminder(customer, terms, reminderItems);
        // The date is assigned after creation, so the reminder carries the requested date and not
        // whatever the creation service sets.
        newReminder.Date = date;

        reminders.Add(newReminder);
      }

      // Entries without an earlier reminder get their own reminder only when their sum is
      // positive, meaning the customer still owes money. A zero or credit balance produces no
      // reminder for them.
      if (unresolved.Count > 0)
        if (SumOfAccountEntries(unresolved, false) > 0)
        {
          Reminder newReminder = Create.Reminder(customer, terms, unresolved);
          newReminder.Date = date;

          reminders.Add(newReminder);
        }

      return reminders;
    }

    /// <summary>
    /// Joins all the account entries that closes the specified 
    /// <paramref name="accountEntry"/> with a comma.
    /// </summary>
    /// <param name="accountEntry">The base entry to get 
    /// <see cref="IAccountEntry.ClosedEntries">closing entries</see> from.</param>
    /// <returns>All the account entries that accocate the specified 
    /// <paramref name="accountEntry"/>.</returns>
    public virtual string GetClosingEntriesNames(IAccountEntry accountEntry)
    {
      IAccountEntry closing = accountEntry.ClosingEntry;
      if (ReferenceEquals(closing, null))
        return string.Empty;

      StringBuilder sb = new StringBuilder();
      foreach (IAccountEntry closed in closing.ClosedEntries)
      {
        // The entry itself is skipped, so only the other members of its closing group are listed.
        // The closing entry appears among them because it closes itself.
        if (ReferenceEquals(closed, accountEntry))
          continue;

        if (sb.Length > 0)
          sb.Append(", ");

        sb.Append(closed.Name);
      }
      return sb.ToString();
    }


    /// <summary>
    /// Calcualtes the rounding sum of all the specified entries.
    /// </summary>
    /// <param name="accountEntries">The account entries to use for calcualting the rounding sum.</param>
    /// <returns>The rounding sum for the entires.</returns>
    public static decimal GetRoundingSum(IEnumerable<IAccountEntry> accountEntries)
    {
      decimal roundingSum = 0;

      foreach (var accountEntry in accountEntries)
        if (accountEntry is SalesDocument)
          roundingSum += ((SalesDocument)accountEntry).RoundingAmount;

      return roundingSum;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="AccountService"/>.
    /// </summary>
    protected AccountService()
    {
    }
  }
}
