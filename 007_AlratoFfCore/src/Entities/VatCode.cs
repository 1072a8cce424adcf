using System;
using Alrato.Ff.Core.Exceptions;
using Alrato.Ff.Core.Services;
using Alrato.Common.Conditions;
using Alrato.Common.Exceptions;
using DataObjects.NET.Internals;
using DataObjects.NET;
using DataObjects.NET.Attributes;
using DataObjects.NET.ObjectModel;
using DataObjects.NET.Issues;
using DataObjects.NET.Validation;
using Alrato.Data.Entities;
using DataObjects.NET.Core;
using DataObjects.NET.Caching;
using Alrato.Data;

namespace Alrato.Ff.Core.Entities
{
	/// <summary>
	/// Describes a VAT code for a particular <see cref="Country"/> including the <see cref="Rate"/>.
	/// </summary>
	/// <remarks>
	/// <para>
	/// VAT codes are provided as standard by the system or custom depending on
	/// <see cref="HostedEntity.IsCustom"/>.
	/// </para>
	/// <para>
	/// They are referenced by specifiers that translate them to suit a particular
	/// purpose. <see cref="VatCodeReference"/> specifies a mapping for a
	/// <see cref="VatZone"/> and <see cref="VatGroup"/>.
	/// </para>
	/// </remarks>
    public abstract class VatCode : EntityBase
    {
		/// <summary>
		/// Gets the related country.
		/// </summary>
		public abstract Country Country { get; }

		/// <summary>
		/// Gets the globally unique identifier for the record.
		/// </summary>
		[SqlType(SqlType.UniqueIdentifier, DriverTypes = "Firebird")]
		public abstract Guid Guid { get; }

		/// <summary>
		/// Determines if the entity is user defined.
		/// </summary>
		public abstract Boolean IsCustom { get; }

		/// <summary>
		/// Gets or sets the VAT rate.
		/// </summary>
		public abstract Decimal Rate { get; set; }

		/// <summary>
		/// Gets or sets the VAT rate as percent.
		/// </summary>
		[NotPersistent]
		public virtual Decimal RatePercent
		{
			get { return Rate*100; }
			// Example: 25 is stored as 0.25.
			set { Rate = value/100; }
		}

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		[Nullable, Length(50), Translatable]
        public virtual String Name
        {
	        get { return (String)GetTranslatableProperty("Name"); }
            set { SetProperty("Name", value); }
        }

        /// <summary>
        /// Gets the references.
        /// </summary>
		[ItemType(typeof(VatCodeReference))]
		[PairTo(typeof(VatCodeReference), "Code")]
		public abstract DataObjectCollection<VatCodeReference> References { get; }

		/// <summary>
		/// Gets the usages.
		/// </summary>
		public abstract DataObjectCollection Usages { get; }

		/// <exclude />
		protected override void OnCreate()
		{
			// Refused so that every VAT code gets a country, guid, rate and custom flag.
			throw new UseOfInvalidConstructorException(Type.SourceType);
		}

		/// <exclude />
		protected virtual void OnCreate(
			Country country,
            String name,
            Guid guid,
			Decimal rate,
			Boolean isCustom)
		{
			// Guid and rate are not checked, so an empty guid or a zero rate is accepted.
			if (country == null)
				throw new ArgumentNullException("country");
			if (name == null)
				throw new ArgumentNullException("name");

			// Country, Guid and IsCustom are fixed at creation and set only through protected
			// setters.
			SetProtectedProperty(TypeHelper.PropertyName<VatCode>(z => z.Country), country);
			SetProtectedProperty(TypeHelper.PropertyName<VatCode>(z => z.Guid), guid);
            SetProtectedProperty(TypeHelper.PropertyName<VatCode>(z => z.IsCustom), isCustom);

            Name = name;
			Rate = rate;
		}

		/// <exclude />
		public override DataObject SecurityParent
		{
			// Access rights for VAT codes come from the shared country container, not from the
			// country itself.
			get { return Session.GetService<SecurityService>().CountryContainer; }
		}

		/// <summary>
		/// Converts the specified net price to the equivalent gross price.
		/// </summary>
		public virtual Decimal NetToGross(Decimal netPrice)
        {
			// Example: a net of 100 at a rate of 0.25 gives 125.00.
			return Calc.RoundMoney(netPrice * (1+Rate));
        }

        /// <summary>
		/// Converts the specified gross price to the equivalent net price.
		/// </summary>
		public virtual Decimal GrossToNet(Decimal grossPrice)
        {
			// Example: a gross of 125 at a rate of 0.25 gives 100.00.
			return Calc.RoundMoney(grossPrice / (1+Rate));
        }

		/// <summary>
		/// Gets the VAT for the specified net price.
		/// </summary>
		public virtual Decimal NetToVat(Decimal netPrice)
        {
			return Calc.RoundMoney(netPrice * Rate);
        }

		/// <summary>
		/// Gets the VAT for the specified gross price.
		/// </summary>
		public virtual Decimal GrossToVat(Decimal grossPrice)
        {
			// Rounded once at the end. Example: a gross of 125 at a rate of 0.25 gives a VAT of
			// 25.00.
			return Calc.RoundMoney((grossPrice / (1 + Rate)) * Rate);
        }

		/// <summary>
		/// Gets the net price for the specified VAT.
		/// </summary>
		public virtual Decimal VatToNet(Decimal vat)
        {
			// A zero VAT short-circuits to zero, so a zero rate is never divided by here. A
			// nonzero VAT with a zero rate throws DivideByZeroException.
			return Calc.RoundMoney(vat == 0 ? 0 : (vat / Rate));
        }

		/// <summary>
		/// Gets the gross price for the specified VAT.
		/// </summary>
		public virtual Decimal VatToGross(Decimal vat)
        {
			// Example: a VAT of 25 at a rate of 0.25 gives 100 + 25 = 125.00.
			return Calc.RoundMoney(vat == 0 ? 0 : (vat / Rate) + vat);
        }

		/// <exclude />
        public override String ToString()
        {
	        // The p format multiplies by 100, so a rate of 0.25 shows as 25 % in the current
	        // culture's style.
	        return String.Format("{0}: {1:p}", Name, Rate);
        }

		// Constructors

		/// <exclude />
		protected VatCode()
		{
		}
	}
}
