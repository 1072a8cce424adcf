using System;
using DataObjects.NET;
using DataObjects.NET.Attributes;
using Alrato.Common.Exceptions;
using Alrato.Data.Entities;
using Alrato.Ff.Core.Services;

namespace Alrato.Ff.Core.Entities
{
	/// <summary>
	///   Defines a zone where a company is liable to a particular VAT-level.<br/>
	///   VatZones and <see cref = "VatGroup"/>s creates the definitions of the <see cref = "VatCode"/>s.<br/>
	/// </summary>
	public abstract class VatZone : EntityBase
	{
		/// <summary>
		///   The <see cref = "Country"/> for which this instance is defined.<br/>
		/// </summary>
		public abstract Country Country { get; }
		/// <summary>
		///   The <see cref = "System.Guid" /> for this instance.<br/>
		/// </summary>
		[SqlType(SqlType.Guid, DriverTypes = "Firebird")]
		public abstract Guid Guid { get; }
		/// <summary>
		///   Gets a value indicating whether the data for this instance has been de-/serialized<br/>
		///   from "Custom"-tagged files. During runtime, <see cref = "IsCustom"/> is never true.<br/>
		/// </summary>
		public abstract bool IsCustom { get; }
		/// <summary>
		///   The name of this instance as defined by the culture data for the database.<br/>
		/// </summary>
		
		[Length(50)]
		[Translatable]
		[Nullable]
		public virtual string Name
		{
			// Reads the name in the database culture. Null is allowed by the mapping.
			get { return GetTranslatableProperty("Name"); }
			set { SetProperty("Name", value); }
		}
		/// <summary>
		///   Gets all <see cref = "VatCodeReference"/>s expressing the links between this<br/>
		///   <see cref = "VatZone"/> and <see cref = "VatGroup"/>s.<br/>
		/// </summary>
		
		[ItemType(typeof(VatCodeReference))]
		[PairTo(typeof (VatCodeReference), "Zone")]
		[Contained(true)]
		public abstract DataObjectCollection<VatCodeReference> Codes { get; }

		/// <exception cref = "UseOfInvalidConstructorException">
		///   Default constructor cannot be used for this type.<br/>
		///   Use <see cref = "OnCreate(Country, string, System.Guid, bool)"/> instead.<br/>
		/// </exception>
		protected override void OnCreate()
		{
			// A zone can only be created with a country, name, guid and flag, through the overload
			// below.
			throw new UseOfInvalidConstructorException(Type.SourceType);
		}
		/// <exception cref = "ArgumentNullException"><paramref name = "country" /> is null.<br/></exception>
		/// <exception cref = "ArgumentNullException"><paramref name = "name" /> is null.<br/></exception>
		protected virtual void OnCreate(Country country, string name, Guid guid, bool isCustom)
		{
			// Both checks run before any assignment, so a failed call sets nothing.
			if (country == null) throw new ArgumentNullException("country");
			if (name == null) throw new ArgumentNullException("name");
			// Country, Guid and IsCustom have only getters. They can be written only here, once,
			// through the protected setter.
			SetProtectedProperty("Country", country);
			SetProtectedProperty("Guid", guid);
			SetProtectedProperty("IsCustom", isCustom);
			Name = name;
			// The base creation step runs only after all properties are assigned.
			base.OnCreate();
		}

		/// <summary>
		///   Gets the <see cref = "Country" /> of this instance, or the country container when no country is set.<br/>
		/// </summary>
		public override DataObjects.NET.DataObject SecurityParent
		{
			get
			{
				using (CreateSecurityDisabler())
				{
					return (DataObjects.NET.DataObject)Country ?? Session.GetService<SecurityService>().CountryContainer;
				}
			}
		}

		/// <summary>
		///   Gets the <see cref = "VatCode">VAT-code</see> defined for this <see cref="VatZone">zone</see><br/>
		///   for a particular <see cref = "VatGroup"/> according to slightly different circumstances.<br/>
		///   The finding of <see cref = "VatCode"/>s is based on the order of the <see cref = "VatCodeReference"/>s<br/>
		///   held by <see cref = "Codes"/>.<br/>
		///   The argument <paramref name="suppressNoVatCodeDefinedException"/> is most often true<br/>
		///   for 3 special cases:<br/>
		///   1) The entire list of known alternatives are traversed,<br/>
		///   2) Normalization of the <see cref="Account"/> sets the <see cref = "AccountSettings.VatGroup"/><br/>
		///   as valid as possible - while still yielding a success when the <see cref = "VatCodeReference"/> doesn't<br/>
		///   match.<br/>
		///   3) The <see cref = "VatModeFixupUpgrade"/> expects all <see cref = "Account"/>s referring<br/>
		///   a country's default <see cref = "VatCodeReference"/> doesn't refer neither<br/>
		///   <see cref = "VatZone"/> nor <see cref = "VatGroup"/>.<br/>
		///   In case <paramref name = "suppressNoVatCodeDefinedException" /> is true, null may be returned.<br/>
		/// </summary>
		/// <param name = "group" >the <see cref = "VatGroup" /> from which to calculate VAT.</param>
		/// <param name = "date" >the time for which to test conditions used to choose appropriate <see cref = "VatCode" /></param>
		/// <param name="suppressNoVatCodeDefinedException">whether to answer <see langword="null"/> instead of throwing a <see cref = "NoVatCodeDefinedException"/>.</param>
		/// <exception cref = "ConflictingVatCodesDefinedException">Conflicting <see cref = "VatCode"/>s defined for the query.</exception>
		/// <exception cref = "NoVatCodeDefinedException">Unless <paramref name="suppressNoVatCodeDefinedException"/> is <see langword="true"/>, this is<br/>
		///   thrown when no <see cref = "VatCode" /> is defined for the query.</exception>
		/// <returns>The defined <see cref = "VatCode" />.</returns>
		public virtual VatCode GetCode(VatGroup group, DateTime date, bool suppressNoVatCodeDefinedException)
		{
			// The zone comes first and the group second here, while VatGroup.GetCode calls the
			// same service with the same order. Only this overload lets the caller ask for null
			// instead of an exception.
			return VatService.GetCode(this, group, date, suppressNoVatCodeDefinedException);
		}

		/// <returns>The name of this instance.</returns>
		public override string ToString()
		{
			return Name;
		}
	}
}
