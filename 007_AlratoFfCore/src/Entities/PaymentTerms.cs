using System;
using DataObjects.NET;
using DataObjects.NET.Attributes;
using DataObjects.NET.Core;
using Alrato.Common.Conditions;
using Alrato.Ff.Core.Services;
using Alrato.Data;
using DataObjects.NET.Internals;
using Alrato.Data.Entities;
using Alrato.Ff.Core.Entities;
using DataObjects.NET.Caching;
using Alrato.Ff.Core.Properties;

namespace Alrato.Ff.Core.Entities
{
	/// <summary>
	/// Represents payment terms of sales and purchasing.
	/// </summary>
	/// <remarks>
	/// <para>
	/// If <see cref="DaysCredit"/> is zero, <see cref="CashDiscountDays"/> and
	/// <see cref="CashDiscount"/> are neglected. Interests are calculated for
	/// overdue account entries. This is common international practice.
	/// </para>
	/// </remarks>
	public abstract class PaymentTerms : SnapshotBase
	{
		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		[Length(50)]
        public abstract String Name { get; set; }

		/// <summary>
		/// Gets the text that is used on documents with these payment terms.
		/// </summary>
		[Nullable, Translatable, Length(512)]
		public virtual String Text
		{
			get { return (String)GetTranslatableProperty("Text"); }
			set { SetProperty("Text", value); }
		}

		/// <summary>
		/// Gets the text that is used on documents with these payment terms.
		/// </summary>
		[Nullable, Translatable, Length(512)]
		public virtual String DeliveryTerms
		{
			get { return (String)GetTranslatableProperty("DeliveryTerms"); }
			set { SetProperty("DeliveryTerms", value); }
		}

		/// <summary>
		/// Gets or sets the count of days that an account entries can be outstanding.
		/// </summary>
		public abstract Int32 DaysCredit { get; set; }

		/// <summary>
		/// Gets or sets the count of days during which a cash discount can be granted, if the invoice is paid.
		/// </summary>
		public abstract Int32 CashDiscountDays { get; set; }

		/// <summary>
		/// Gets or sets the discount rate in cash.
		/// </summary>
		public abstract Decimal CashDiscount { get; set; }

		/// <summary>
		/// Gets or sets the <see cref="CashDiscount"/> as percent.
		/// </summary>
		[NotPersistent]
		public virtual Decimal CashDiscountPercent
		{
			// Example: a stored 0.02 reads as 2.
			get { return CashDiscount * 100; }
			set { CashDiscount = value / 100; }
		}

		/// <exclude />
		protected virtual void OnCreate(DataObjectCollection<PaymentTerms> collection, String name)
		{
			Ensure.NotNull(collection, "collection");

			// The owner of the collection becomes the owner of the new terms.
			OnCreate(collection.Owner);
			Name = name;
			// New terms default to 30 days credit. Cash discount values are left at their
			// defaults.
			DaysCredit = 30;

			// Added to the collection last, after the fields are initialised.
			collection.Add(this);
		}

		/// <summary>
		/// See <see cref="SnapshotBase.GetSnapshot"/>
		/// </summary>
		[Transactional(TransactionMode.Disabled)]
		public new PaymentTerms GetSnapshot()
		{
			// Narrows the type only; the lookup or creation happens in the base method.
			return (PaymentTerms)base.GetSnapshot();
		}

		/// <summary>
		/// See <see cref="SnapshotBase.CreatePrivateSnapshot"/>
		/// </summary>
		[Transactional(TransactionMode.Disabled)]
		public new PaymentTerms CreatePrivateSnapshot()
		{
			return (PaymentTerms)base.CreatePrivateSnapshot();
		}

		// Constructors

		protected PaymentTerms() {}
	}
}
