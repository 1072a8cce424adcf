using System;
using DataObjects.NET;
using DataObjects.NET.Attributes;
using Alrato.Common.Exceptions;
using Alrato.Ff.Core.Services;

namespace Alrato.Ff.Core.Entities
{
	/// <summary>
	///   An object that represents a category of goods/services for VAT-purposes.<br/>
	///   Each <see cref = "VatGroup"/> can refer to several <see cref = "VatCode"/>s, which are normally<br/>
	///   corresponding to each country's Vat-percent.<br/>
	///   Each <see cref = "SalesItem"/> is connected to a VatGroup. Whenever the sales-item signals a<br/>
	///   change in its VAT-calculation, the system requests the Vat-specification from its connected<br/>
	///   <see cref = "VatGroup"/>.<br/>
	/// </summary>
	public abstract class VatGroup : EntityBase
	{
		/// <summary>
		///   Gets the country for which this <see cref = "VatGroup" /> is defined.<br/>
		/// </summary>
		public abstract Country Country { get; }
		/// <summary>
		///   Gets the <see cref = "System.Guid" /> for this instance.<br/>
		/// </summary>
		[SqlType(SqlType.Guid, DriverTypes = "Firebird")]
		public abstract Guid Guid { get; }
		/// <summary>
		///   Gets a value indicating whether the data for this instance has been de-/serialized<br/>
		///   from "Custom"-tagged files. During runtime, <see cref = "IsCustom"/> is never true.<br/>
		/// </summary>
		public abstract bool IsCustom { get; }
		/// <summary>
		///   Gets the name of this instance in the culture of the database.<br/>
		/// </summary>
		
		[Length(50)]
		[Nullable]
		[Translatable]
		public virtual string Name
		{
			// Reads the value in the database culture, while the setter stores whatever string is
			// passed.
			get { return GetTranslatableProperty("Name"); }
			set { SetProperty("Name", value); }
		}
		/// <summary>
		///   Gets the <see cref = "VatCodeReference"/>s defining this VAT-Group.<br/>
		/// </summary>
		
		[ItemType(typeof (VatCodeReference))]
		[Contained(true)]
		[PairTo(typeof(VatCodeReference), "Group")]
		public abstract VatCodeReferenceCollection Codes { get; }

		/// <exception cref = "UseOfInvalidConstructorException">
		///   Default constructor cannot be used for this type.<br/>
		///   Use <see cref = "OnCreate(Country, string, System.Guid, bool)"/> instead.<br/>
		/// </exception>
		protected override void OnCreate()
		{
			// Creation must go through the overload that takes country, name, guid and flag, so a
			// group can never exist without a country.
			throw new UseOfInvalidConstructorException(Type.SourceType);
		}
		/// <exception cref = "ArgumentNullException"><paramref name = "country" /> is null.<br/></exception>
		/// <exception cref = "ArgumentNullException"><paramref name = "name" /> is null.<br/></exception>
		protected virtual void OnCreate(Country country, string name, Guid guid, bool isCustom)
		{
			// Both arguments are checked before anything is assigned, so a rejected call leaves no
			// half-set properties behind.
			if (country == null) throw new ArgumentNullException("country");
			if (name == null) throw new ArgumentNullException("name");
			// Country, Guid and IsCustom have only getters, so they can be set only here through
			// the protected setter, and they are fixed after creation.
			SetProtectedProperty("Country", country);
			SetProtectedProperty("Guid", guid);
			SetProtectedProperty("IsCustom", isCustom);
			Name = name;
			// The base creation step runs only after every property above is assigned.
			base.OnCreate();
		}

		/// <summary>
		///   Gets the <see cref = "DataObject.SecurityParent"/> of this instance.<br/>
		///   Defined in: <see cref = "Country.VatGroups"/>.<br/>
		/// </summary>
		public override DataObjects.NET.DataObject SecurityParent
		{
			get
			{
				// Security checks are turned off while reading Country, so working out the
				// security parent never fails on the caller's own permissions.
				using (CreateSecurityDisabler())
				{
					// Falls back to the shared country container when Country reads null, so a
					// security parent is always returned.
					return (DataObjects.NET.DataObject)Country ?? Session.GetService<SecurityService>().CountryContainer;
				}
			}
		}

		/// <summary>
		///   Gets the <see cref = "VatCode"/> in the connection with the sents corresponding <see cref = "VatZone"/>.<br/>
		///   The <see cref = "VatCode" /> returned is the one defined according to the same circumstances applied to<br/>
		///   today.<br/>
		///   Postcondition: Result != null.<br/>
		/// </summary>
		/// <param name = "zone" >the <see cref = "VatZone" /> for which to get the <see cref = "VatCode" />.</param>
		/// <exception cref = "ConflictingVatCodesDefinedException">Conflicting <see cref = "VatCode"/>s defined for the query.</exception>
		/// <exception cref = "NoVatCodeDefinedException"><paramref name = "zone" /> doesn't define a <see cref = "VatCode" /> for this instance.<br/>
		/// </exception>
		/// <returns>The defined <see cref = "VatCode" />.</returns>
		public virtual VatCode GetCode(VatZone zone)
		{
			// DateTime.Today is the local date at midnight, so every call on the same day picks
			// the same code.
			return GetCode(zone, DateTime.Today);
		}
		/// <summary>
		///   Gets the <see cref = "VatCode"/> in the connection with the sents corresponding <see cref = "VatZone"/>.<br/>
		///   Postcondition: Result != null.<br/>
		/// </summary>
		/// <param name = "zone" >the <see cref = "VatZone" /> for which to get the <see cref = "VatCode" />.</param>
		/// <param name = "date" >the time for which to test conditions used to choose appropriate <see cref = "VatCode" /></param>
		/// <exception cref = "ConflictingVatCodesDefinedException">Conflicting <see cref = "VatCode"/>s defined for the query.</exception>
		/// <exception cref = "NoVatCodeDefinedException"><paramref name = "zone" /> doesn't define a <see cref = "VatCode" /> for this instance.<br/>
		/// </exception>
		/// <returns>The defined <see cref = "VatCode" />.</returns>
		public virtual VatCode GetCode(VatZone zone, DateTime date)
		{
			// Passing false means a missing code throws NoVatCodeDefinedException instead of
			// returning null, which keeps the non-null postcondition.
			return VatService.GetCode(zone, this, date, false);
		}

		/// <returns>The name of this instance.</returns>
		public override string ToString()
		{
			return Name;
		}
	}
}
