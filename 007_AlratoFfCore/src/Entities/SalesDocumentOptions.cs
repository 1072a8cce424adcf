using System;
using System.Linq.Expressions;
using DataObjects.NET;
using DataObjects.NET.Attributes;
using Alrato.Data;

namespace Alrato.Ff.Core.Entities
{
	/// <summary>
	/// Custom behaviors for sales documents of a particular customer.
	/// </summary>
	public abstract class SalesDocumentOptions : OwnedEntity, IBasedOnSupport
	{
		// Properties
		/// <summary>
		/// Gets the basic options.
		/// </summary>
		[Nullable, BlockDeletion]
		public abstract SalesDocumentOptions BasedOn { get; }

		/// <summary>
		/// Gets or sets the currency.
		/// </summary>
		[Nullable(true)]
		public abstract Currency Currency { get; set; }

		/// <summary>
		/// Gets or sets the VAT mode.
		/// </summary>
		[Nullable(true)]
		public abstract VatMode? VatMode { get; set; }

		/// <summary>
		/// Gets or sets the VAT group.
		/// </summary>
		[Nullable(true)]
		public abstract VatGroup VatGroup { get; set; }

		/// <summary>
		/// Gets or sets the VAT zone.
		/// </summary>
		[Nullable(true)]
		public abstract VatZone VatZone { get; set; }

		/// <summary>
		/// Gets or sets the price list.
		/// </summary>
		[Nullable(true)]
		public abstract PriceList PriceList { get; set; }

		/// <summary>
		/// Gets or sets the discount.
		/// </summary>
		[Nullable(true)]
		public abstract Decimal? Discount { get; set; }

		/// <summary>
		/// Gets or sets the rounding.
		/// </summary>
		[Nullable(true)]
		public abstract RoundingMode? RoundingMode { get; set; }

		/// <summary>
		/// Exposes the parent options to the fallback chain through the untyped interface.
		/// </summary>
		IBasedOnSupport IBasedOnSupport.BasedOn
		{
			get { return BasedOn; }
		}

		/// <exclude />
		protected virtual void OnCreate(DataObject owner, SalesDocumentOptions basedOn)
		{
			// The owner is set by the base create before BasedOn, which is the parent in the
			// fallback chain and may be null.
			OnCreate(owner);
			SetProtectedProperty(TypeHelper.PropertyName<SalesDocumentOptions>(o => o.BasedOn), basedOn);
		}

		/// <summary>
		/// Gets or sets the discount percent.
		/// </summary>
		/// <remarks>
		/// A 15% discount percent is stored as a <see cref="Discount"/> of 0.15.
		/// </remarks>
		[NotPersistent]
		public virtual Decimal? DiscountPercent
		{
			get
			{
				// A null Discount stays null; 0.15 reads as 15.
				return Discount * 100;
			}
			set
			{
				// Stores a fraction. Example: 15 is stored as 0.15, and null clears the discount.
				Discount = value / 100;
			}
		}

		/// <summary>
		/// Gets the resolved <see cref="Currency"/>.
		/// </summary>
		/// <seealso cref="Basics.FallbackHelper.Get{TProperty,TOptions}"/>
		[NotPersistent]
		public virtual Currency CurrencyResolved
		{
			get { return Resolve(o => o.Currency); }
		}

		/// <summary>
		/// Gets the resolved <see cref="RoundingMode"/>.
		/// </summary>
		/// <seealso cref="Basics.FallbackHelper.Get{TProperty,TOptions}"/>
		[NotPersistent]
		public virtual RoundingMode RoundingModeResolved
		{
			// If no options in the chain set a rounding mode, None is used.
			get { return Resolve(o => o.RoundingMode) ?? Entities.RoundingMode.None; }
		}

		/// <summary>
		/// Gets the resolved <see cref="VatMode"/>.
		/// </summary>
		/// <seealso cref="Basics.FallbackHelper.Get{TProperty,TOptions}"/>
		[NotPersistent]
		public virtual VatMode VatModeResolved
		{
			// If no options in the chain set a VAT mode, Net is used.
			get { return Resolve(o => o.VatMode) ?? Entities.VatMode.Net; }
		}

		/// <summary>
		/// Gets the resolved <see cref="VatGroup"/>.
		/// </summary>
		/// <seealso cref="Basics.FallbackHelper.Get{TProperty,TOptions}"/>
		[NotPersistent]
		public virtual VatGroup VatGroupResolved
		{
			get { return Resolve(o => o.VatGroup); }
		}

		/// <summary>
		/// Gets the resolved <see cref="VatZone"/>.
		/// </summary>
		/// <seealso cref="Basics.FallbackHelper.Get{TProperty,TOptions}"/>
		[NotPersistent]
		public virtual VatZone VatZoneResolved
		{
			get { return Resolve(o => o.VatZone); }
		}

		/// <summary>
		/// Gets the resolved <see cref="PriceList"/>.
		/// </summary>
		/// <seealso cref="Basics.FallbackHelper.Get{TProperty,TOptions}"/>
		[NotPersistent]
		public virtual PriceList PriceListResolved
		{
			get { return Resolve(o => o.PriceList); }
		}

		/// <summary>
		/// Gets the resolved <see cref="Discount"/>.
		/// </summary>
		/// <seealso cref="Basics.FallbackHelper.Get{TProperty,TOptions}"/>
		[NotPersistent]
		public virtual Decimal DiscountResolved
		{
			// An unset discount along the whole chain resolves to zero.
			get { return Resolve(o => o.Discount) ?? 0; }
		}

		/// <summary>
		/// Gets the resolved <see cref="DiscountPercent"/>.
		/// </summary>
		/// <seealso cref="DiscountResolved"/>
		/// <seealso cref="Basics.FallbackHelper.Get{TProperty,TOptions}"/>
		[NotPersistent]
		public virtual Decimal DiscountPercentResolved
		{
			// Reads the fraction through the chain, so an inherited 0.15 reads as 15.
			get { return (Resolve(o => o.Discount) ?? 0) * 100; }
		}

		/// <summary>
		/// Looks the property up through FallbackHelper, starting from these options and going
		/// along BasedOn.
		/// </summary>
		public virtual T Resolve<T>(GetTypeMemberValueHandler<T, SalesDocumentOptions> propertyHandler)
		{
			return FallbackHelper.Get(this, propertyHandler);
		}

		// Constructors
		/// <exclude />
		protected SalesDocumentOptions()
		{
		}
	}
}
