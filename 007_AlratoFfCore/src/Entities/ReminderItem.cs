using System;
using DataObjects.NET;
using DataObjects.NET.Attributes;
using DataObjects.NET.Caching;
using DataObjects.NET.Core;
using DataObjects.NET.Internals;
using DataObjects.NET.Validation;
using Alrato.Common.Conditions;
using Alrato.Common.Exceptions;
using Alrato.Ff.Core.Services;
using Alrato.Data;
using Alrato.Data.Services;
using Alrato.Ff.Localization;

namespace Alrato.Ff.Core.Entities
{
	/// <summary>
	/// A Reminder and its included elements.
	/// Refers to a particular <see cref="SalesInvoice"/> or <see cref="Reminder"/>.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Reminders can be created for overdue <see cref="SalesInvoice"/>s and for
	/// existing <see cref="Reminder"/>s but not for more than a reminder at the
	/// same time.
	/// </para>
	/// <para>
	/// Interests can be calculated for <see cref="SalesInvoice"/>s and
	/// <see cref="Reminder"/>s, fees only for <see cref="Reminder"/>s. This is
	/// Danish common practice. <see cref="SalesInvoice"/>s are subject of
	/// interests or fees themselves, but it's more common to add fees instead
	/// of interests.
	/// </para>
	/// </remarks>
    public abstract class ReminderItem : EntityBase
    {
        /// <summary>
        /// Gets the reminder.
        /// </summary>
        public abstract Reminder Reminder { get; }

		/// <summary>
		/// Gets the account.
		/// </summary>
		[BlockDeletion]
		public abstract IAccountEntry AccountEntry { get; }

		/// <summary>
		/// Gets or sets the first interest day.
		/// </summary>
        public abstract DateTime FirstInterestDay { get; set; }

		/// <summary>
		/// Gets the count of interested days.
		/// </summary>
		public abstract Int32 InterestDays { get; }

		/// <summary>
		/// Gets the claim.
		/// </summary>
        public abstract Decimal Claim { get; }

		/// <summary>
		/// Gets the fee.
		/// </summary>
		public abstract Decimal Fee { get;}

		/// <summary>
		/// Gets the interest.
		/// </summary>
		public abstract Decimal Interest { get; }

		/// <summary>
		/// Gets the total.
		/// </summary>
		public abstract Decimal Total { get; }

		// Methods
		/// <exclude />
		protected override void OnCreate()
		{
			// The parameterless create path is refused so that every item gets a reminder and an
			// account entry through the overload below.
			throw new UseOfInvalidConstructorException(Type.SourceType);
		}

		/// <exclude />
		protected virtual void OnCreate(Reminder reminder, IAccountEntry accountEntry)
		{
			// Both references are required because Calculate reads them immediately, and the first
			// interest day is taken from the account entry's date.
			Ensure.NotNull(reminder, "reminder");
			Ensure.NotNull(accountEntry, "accountEntry");

			SetProtectedProperty(TypeHelper.PropertyName<ReminderItem>(c => c.Reminder), reminder);
			SetProtectedProperty(TypeHelper.PropertyName<ReminderItem>(c => c.AccountEntry), accountEntry);

			// Interest starts on the entry date, and for an invoice only after its credit days.
			// Example: invoiced on 1 March with 30 days credit gives a first interest day of 31
			// March.
			FirstInterestDay = accountEntry.Date;
			if (accountEntry is Invoice)
				FirstInterestDay = FirstInterestDay.AddDays(((Invoice)accountEntry).PaymentTerms.DaysCredit);

			// Amounts are computed only after Reminder, AccountEntry and FirstInterestDay are all
			// set, since Calculate reads each of them.
			Calculate();

			Session.GetService<EventService>().ChangedEvent((DataObject)accountEntry);
		}

        /// <exclude/>
        protected override void OnPropertyChanged(String name, Culture culture, Object value)
		{
			// During creation the overload above sets FirstInterestDay before the references it
			// needs are in place, so recalculation waits until creation is done.
			if (name == TypeHelper.PropertyName<ReminderItem>(c => c.FirstInterestDay))
				if (!IsCreating)
					Calculate();

			base.OnPropertyChanged(name, culture, value);
		}

		/// <summary>
		/// Recalculates all amounts.
		/// </summary>
        protected internal virtual void Calculate()
        {
			bool isReminder;
			// An earlier reminder contributes only its terms' fee: no claim and no interest days,
			// so its interest is always zero.
			isReminder = AccountEntry is Reminder;
			if (isReminder)
			{
				SetProtectedProperty(TypeHelper.PropertyName<ReminderItem>(c => c.Claim), 0m);
				SetProtectedProperty(TypeHelper.PropertyName<ReminderItem>(c => c.Fee), ((Reminder)AccountEntry).Terms.Fee);
				SetProtectedProperty(TypeHelper.PropertyName<ReminderItem>(c => c.InterestDays), 0);
			}
			else
			{
				SetProtectedProperty(TypeHelper.PropertyName<ReminderItem>(c => c.Claim), AccountEntry.AccountAmount);
				SetProtectedProperty(TypeHelper.PropertyName<ReminderItem>(c => c.Fee), 0m);
				// Days are counted from the first interest day to the reminder's date with the
				// time part dropped. This is negative when the reminder comes before the due date.
				SetProtectedProperty(TypeHelper.PropertyName<ReminderItem>(c => c.InterestDays), (Reminder.Date.Date - FirstInterestDay).Days);
			}

			// Uses a 360-day year. Example: a claim of 1000 at a rate of 0.08 over 45 days gives
			// 1000 * 0.08 * 0.125 = 10.00. Negative days give negative interest.
			Decimal interest = Calc.RoundMoney(Claim * Reminder.Terms.InterestRate * (InterestDays / 360M));
			SetProtectedProperty(TypeHelper.PropertyName<ReminderItem>(c => c.Interest), interest);
			// Interest must be stored before this line, because Total reads the stored property.
			SetProtectedProperty(TypeHelper.PropertyName<ReminderItem>(c => c.Total), Claim + Fee + Interest);
		}

		// Constructors

		/// <exclude />
		protected ReminderItem()
		{
		}
	}
}
