using System;
using DataObjects.NET;
using DataObjects.NET.Attributes;
using DataObjects.NET.ObjectModel;
using DataObjects.NET.Security;
using Alrato.Common;
using Alrato.Common.Exceptions;
using Alrato.Common;
using Alrato.Common;
using Alrato.Data;
using Alrato.Data.Entities;
using Alrato.Data.Services;
using Alrato.Ff.Core.Exceptions;
using Alrato.Ff.Core.Exceptions;
using Alrato.Ff.Core;
using Alrato.Ff.Core.Services;

namespace Alrato.Ff.Core.Entities
{
	/// <summary>
	/// Common base class for all kind of simple account entries.
	/// </summary>
	/// <remarks>
	/// Simple account entries such as <see cref="Payment"/>, <see cref="Correction"/> and <see cref="CashDiscount"/>.
	/// </remarks>
	public abstract class SimpleAccountEntry : Voucher, IAccountEntry
	{
		/// <summary>
		/// Gets the corresponding <see cref="IAccountEntry">account entry</see> which closes this entry when set.
		/// </summary>
		/// <value>The corresponding account entry.</value>
		/// <remarks>
		/// When the corresponding account entry is set both entries will be optained a level of "closeness", meaning that they belongs togehter.
		/// Changing this value if already set will result in removal of relation between this two entries.
		/// In all casses the return value from this property is defined to be non ambigious, meaning that it may be changed only from whithin this class.
		/// </remarks>
		/// <seealso cref="SetClosingItem"/>
		[SelfReferenceAllowed]
		public abstract IAccountEntry ClosingEntry { get; }

		/// <summary>
		/// Gets the entires that are closed by this instance.
		/// </summary>
		/// <value>The entires that are closed by this instance.</value>
		/// <remarks>
		/// The list of closed entries is always the opposite side of <see cref="ClosingEntry"/> such as <code>this.ClosedEntires.Contains(x) == x.ClosingEntry == this</code>.
		/// </remarks>
		[PairTo(typeof(IAccountEntry), "ClosingEntry")]
		public abstract DataObjectCollection<IAccountEntry> ClosedEntries { get; }

		/// <summary>
		/// Gets the status of the <see cref="IAccountEntry">account entries</see> related to this entry.
		/// </summary>
		/// <value>The account status for this entry.</value>
		public abstract AccountEntryStatus AccountStatus { get; }

		/// <summary>
		/// Gets an enumerable set of reminders (created by company for customers) for this entry.
		/// </summary>
		/// <value>The reminders of this entry.</value>
		/// <remarks>Despite this property is declared to be public it makes no sense (FF is lacking @Reminder management) to use it with our API.</remarks>
		[PairTo(typeof(Reminder), "AccountEntries")]
		public abstract DataObjectCollection<Reminder> Reminders { get; }

		/// <summary>
		/// Gets the amount of this instance for the account. 
		/// </summary>
		/// <value>A net amount for simple <see cref="IAccountEntry">account entries</see>.
		/// It can be negative for instance for payments to the company.
		/// </value>
		public abstract decimal AccountAmount { get; }

		/// <summary>
		/// Gets a comma-separated string containing the names of the entries that are closed by this instance.
		/// </summary>
		/// <value>The closing entries names.</value>
		[NotPersistent]
		public virtual string ClosingEntriesNames
		{
			get { return Session.GetService<AccountService>().GetClosingEntriesNames(this); }
		}

		/// <summary>
		/// Gets the last reminder for this entry.
		/// </summary>
		/// <value>The last reminder.</value>
		[NotPersistent]
		public virtual Reminder LastReminder
		{
			get { return Session.GetService<AccountService>().GetLastReminder(this); }
		}

		/// <summary>
		/// Gets a value indicating whether this instance is locked.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is locked; otherwise, <c>false</c>.
		/// </value>
		public override bool IsLocked
		{
			// Simple account entries are locked as soon as they are created, so only fields exempt
			// from IsFieldLocked can change afterwards.
			get { return !IsCreating; }
		}

		/// <summary>
		/// Gets a value indicating whether the document represented by this instance can be removed using the FF framework.
		/// </summary>
		/// <value>
		/// <c>true</c> if this object can be removed using the FF framework; otherwise, <c>false</c>.
		/// </value>
		/// <seealso cref="EntityBase.OnRemove"/>
		public override bool AllowDelete
		{
			get
			{
				// An entry that closes itself, or is not closed at all, may be deleted, but only
				// while no reminder refers to it.
				return (ClosingEntry == this || ClosingEntry == null) && LastReminder == null;
			}
		}

		/// <summary>
		/// Called when the corresponding account entry has been set for this instance.
		/// </summary>
		/// <param name="closingEntry">The corresponding account entry.</param>
		public virtual void SetClosingItem(IAccountEntry closingEntry)
		{
			// The base OnPropertyChanged then moves AccountStatus between Open and Closed, and
			// throws if the entry is not Open when a closing entry is set.
			SetProtectedProperty("ClosingEntry", closingEntry);
		}

		/// <summary>
		/// Raises the constructor common to all subclasses of this class.
		/// </summary>
		/// <param name="customer"></param>
		/// <param name="numberSeries"></param>
		[Transactional(TransactionMode.Off)]
		protected void OnCreate_Common(Customer customer, NumberSeries numberSeries)
		{
			if(customer == null)
				throw new ArgumentNullException("customer");

			// The base create must run first, because Customer and AccountStatus can only be set
			// while the entry is still being created; after that IsLocked becomes true.
			OnCreate(customer.CompanyProfile, numberSeries);
			Customer = customer;
			// New entries always start Open.
			SetProtectedProperty("AccountStatus", AccountEntryStatus.Open);
		}
	}
}
