using System;
using System.Linq;
using DataObjects.NET;
using DataObjects.NET.Attributes;
using DataObjects.NET.Core;
using Alrato.Common.Conditions;
using Alrato.Ff.Core.Services;
using Alrato.Data.Entities;
using DataObjects.NET.Services;

namespace Alrato.Ff.Core.Entities
{
	/// <summary>
	/// Represents the reminder and interest procedures that can be executed with defined timings.
	/// </summary>
	/// <remarks>
	/// <para>
	/// It's common international practice to send reminders in three steps: A
	/// <see cref="Recipient.ReminderClass"/> specifies, whether all customers are reminded
	/// in the same manner defined by these terms.
	/// </para>
	/// <para>
	/// <see cref="Fee"/> and <see cref="InterestRate"/> are added to unpaid invoices by
	/// creating a new <see cref="Reminder"/>.
	/// </para>
	/// </remarks>
	public abstract class ReminderTerms : SnapshotBase
	{
		/// <summary>
		/// Gets or sets the name of the reminder terms.
		/// </summary>
		[Length(50)]
		public abstract String Name { get; set; }

		/// <summary>
		/// Gets or sets the title used on the reminder document.
		/// </summary>
		[Nullable, Length(50), Translatable]
		public virtual String Title
		{
			get { return (String)GetTranslatableProperty("Title"); }
			set { SetProperty("Title", value); }
		}

		/// <summary>
		/// Gets or sets the number series of these reminder terms.
		/// </summary>
		/// <remarks>
		/// The chosen number series is used for reminders of these reminder terms.
		/// </remarks>
		[Nullable(false), BlockDeletion]
		public abstract NumberSeries NumberSeries { get; set; }

		/// <summary>
		/// Gets or sets the reminder fee.
		/// </summary>
		/// <remarks>
		/// The fee is added to any <see cref="Reminder"/> with these
		/// reminder terms. It is recorded in a <see cref="ReminderItem"/>.
		/// </remarks>
		public abstract Decimal Fee { get; set; }

		/// <summary>
		/// Gets or sets the interest rate per year that is applied to each account
		/// entry that is overdue.
		/// </summary>
		public abstract Decimal InterestRate { get; set; }

		/// <summary>
		/// Gets or sets the interest rate as percent.
		/// </summary>
		[NotPersistent]
		public virtual Decimal InterestRatePercent
		{
			get { return InterestRate * 100; }
			// Example: 8 is stored as 0.08, the yearly rate used with a 360-day year.
			set { InterestRate = value / 100; }
		}

		/// <summary>
		/// Gets or sets the count of days that an account entry can be outstanding
		/// before interest will be calculated.
		/// </summary>
		public abstract Int32? DaysCredit { get; set; }

		/// <summary>
		/// Gets or sets the optional main message used on the reminder document.
		/// </summary>
		[SqlType(SqlType.NVarChar)]
		public abstract String Message1 { get; set; }

		/// <summary>
		/// Gets or sets the optional extra message used on the reminder document.
		/// </summary>
		[SqlType(SqlType.NVarChar)]
		public abstract String Message2 {get; set;}

		/// <summary>
		/// Gets or sets the layout for the printed reminder.
		/// </summary>
		[Nullable(false), BlockDeletion]
		public abstract ReminderLayout Layout { get; set; }

		/// <summary>
		/// Gets or sets the email template that is used to send notifications
		/// to customers when <see cref="Recipient.ReminderClass"/> is different than
		/// <see cref="ReminderClass.Undefined"/>.
		/// </summary>
        [Nullable(false), BlockDeletion]
        public abstract EmailTemplate EmailTemplate { get; set; }

		/// <exclude />
		protected virtual void OnCreate(DataObjectCollection<ReminderTerms> collection, String name)
		{
			Ensure.NotNull(collection, "collection");

			// Reminder terms may only be created inside a company profile's collection, because
			// the defaults below come from that profile.
			var profile = collection.Owner as CompanyProfile;
			if (profile == null)
				throw new ArgumentException("collection.Owner is no CompanyProfile", "collection");

			OnCreate(profile);

			Name = name;
			Title = name;
			// Takes the first layout and email template of the profile, so the profile must have
			// at least one of each or the index throws.
			Layout = profile.ReminderLayouts[0];
			EmailTemplate = profile.EmailTemplates[0];
			// The number series is the profile's reminder series.
			NumberSeries = Lookup.NumberSeries(profile, NumberSeriesType.Reminder);
			// A null DaysCredit leaves the credit period unset.
			DaysCredit = null;

			collection.Add(this);
		}

		/// <summary>
		/// See <see cref="SnapshotBase.GetSnapshot"/>
		/// </summary>
		[Transactional(TransactionMode.Disabled)]
		public new ReminderTerms GetSnapshot()
		{
			return (ReminderTerms)base.GetSnapshot();
		}

		/// <summary>
		/// See <see cref="SnapshotBase.CreatePrivateSnapshot"/>
		/// </summary>
		[Transactional(TransactionMode.Disabled)]
		public new ReminderTerms CreatePrivateSnapshot()
		{
			return (ReminderTerms)base.CreatePrivateSnapshot();
		}

		/// <exclude />
		protected override void OnPropertyChanged(String name, Culture culture, Object value)
		{
			// Only snapshots recalculate here, and only outside creation and removal. Reminders
			// refer to the terms snapshot, so a change to Fee or InterestRate updates every
			// reminder that uses it.
			if (IsSnapshot)
				if (!IsCreating && !IsRemoving)
					if (name == "Fee" || name == "InterestRate")
						foreach (Reminder reminder in Session.GetService<ReferenceSearchService>().FindReferers(typeof(Reminder), this))
							reminder.Recalculate();

			base.OnPropertyChanged(name, culture, value);
		}

		// Constructors

		/// <exclude />
		protected ReminderTerms()
		{
		}
	}
}
