using System;
using DataObjects.NET.Attributes;
using Alrato.Ff.Core.Exceptions;
using Alrato.Common.Conditions;
using DataObjects.NET.Collections;
using Alrato.Data.Entities;
using DataObjects.NET.Internals;
using Alrato.Ff.Core.Services;
using Alrato.Data;

namespace Alrato.Ff.Core.Entities
{
    /// <summary>
    /// Specifies a VAT code for a particular <see cref="VatZone"/> and <see cref="VatGroup"/>.
    /// </summary>
    /// <remarks>
    /// <para>
    /// VAT code references are provided as standard by the system or custom depending on
    /// <see cref="HostedEntity.IsCustom"/>.
    /// </para>
    /// <para>
    /// <see cref="VatCode"/>s are referenced by specifiers that translate them to suit a
    /// particular purpose. A VatCodeReference specifies a mapping for a <see cref="VatZone"/> and
    /// <see cref="VatGroup"/>.
    /// </para>
    /// </remarks>
    public abstract class VatCodeReference : EntityBase
    {
		/// <summary>
		/// Gets the <see cref="VatZone"/>.
		/// </summary>
		[BlockDeletion]
		public abstract VatZone Zone { get; }

		/// <summary>
		/// Gets the <see cref="VatGroup"/>.
		/// </summary>
		[BlockDeletion]
		public abstract VatGroup Group { get; }

		/// <summary>
		/// Gets the <see cref="VatCode"/>;
		/// </summary>
		[BlockDeletion]
        public abstract VatCode Code { get; }

		/// <summary>
		/// Determines if the entity is user defined.
		/// </summary>
		public abstract Boolean IsCustom { get; }

		/// <summary>
		/// Gets or sets the start of the period this reference is active.
		/// </summary>
		/// <value>Date of first day of the validity period.</value>
		public abstract DateTime? ActiveFrom { get; set; }

		/// <summary>
		/// Gets or sets the end of the period this reference is active.
		/// </summary>
		/// <value>Date of first day <em>after</em> the validity period.</value>
		public abstract DateTime? ActiveUntil { get; set; }

		/// <summary>
		/// Gets or sets the <see cref="ActiveUntil"/> as is presented to the user.
		///	<para>Value of property changes according to <see cref="VatCode"/> semantic changes.</para> 
		/// </summary>
		[NotPersistent]
		public virtual DateTime? ActiveUntilDisplayValue
		{
			// ActiveUntil is exclusive, so it is shown as the last included day. Example: a stored
			// 1 January shows as 31 December.
			get { return (ActiveUntil == null) ? (DateTime?)(null) : ActiveUntil.Value.AddDays(-1); }
			// Turns the inclusive day the user enters back into the exclusive bound.
			set { ActiveUntil = (value == null) ? (DateTime?)(null) : value.Value.AddDays(1); }
		}

		/// <summary>
		/// Gets or sets the comment.
		/// </summary>
		[Length(1024)]
        public abstract String Comment { get; set; }

		/// <summary>
		/// Determines if this VAT code reference is active at the specified point in time.
		/// </summary>
		public virtual Boolean IsActiveAt(DateTime dateTime)
		{
			DateTime? from = ActiveFrom;
			DateTime? until = ActiveUntil;

			// The start is inclusive and the end exclusive, and a null bound is open. Times of day
			// are compared as given.
			return ((from == null || dateTime >= from) && (until == null || dateTime < until));
		}

		/// <exclude />
		protected virtual void OnCreate(
			VatZone zone,
			VatGroup group,
			VatCode code,
			Boolean isCustom)
		{
			// This overload leaves both validity bounds unset, so the reference is active at any
			// time.
			if (zone == null)
				throw new ArgumentNullException("zone");
			if (group == null)
				throw new ArgumentNullException("group");
			if (code == null)
				throw new ArgumentNullException("code");
			
			SetProtectedProperty(TypeHelper.PropertyName<VatCodeReference>(r => r.Zone), zone);
			SetProtectedProperty(TypeHelper.PropertyName<VatCodeReference>(r => r.Group), group);
            SetProtectedProperty(TypeHelper.PropertyName<VatCodeReference>(r => r.Code), code);
		    SetProtectedProperty(TypeHelper.PropertyName<VatCodeReference>(r => r.IsCustom), isCustom);
		}

		/// <exclude />
		protected virtual void OnCreate(
			VatZone zone,
			VatGroup group,
			VatCode code,
			DateTime? activeFrom,
			DateTime? activeUntil,
			Boolean isCustom)
		{
			if (zone == null)
				throw new ArgumentNullException("zone");
			if (group == null)
				throw new ArgumentNullException("group");
			if (code == null)
				throw new ArgumentNullException("code");

			SetProtectedProperty(TypeHelper.PropertyName<VatCodeReference>(r => r.Zone), zone);
			SetProtectedProperty(TypeHelper.PropertyName<VatCodeReference>(r => r.Group), group);
			SetProtectedProperty(TypeHelper.PropertyName<VatCodeReference>(r => r.Code), code);

			// The given activeUntil is the inclusive last day, so one day is added to store the
			// exclusive bound, as the display property does.
			base.SetProperty(TypeHelper.PropertyName<VatCodeReference>(r => r.ActiveFrom), activeFrom);
			if (activeUntil != null)
				activeUntil = activeUntil.Value.AddDays(1);
			base.SetProperty(TypeHelper.PropertyName<VatCodeReference>(r => r.ActiveUntil), activeUntil);

			SetProtectedProperty(TypeHelper.PropertyName<VatCodeReference>(r => r.IsCustom), isCustom);
		}

		/// <exclude />
		public override String ToString()
        {
			return Zone + " / " + Group + ": " + Code;
        }

		// Constructors

		/// <exclude />
		protected VatCodeReference()
		{
		}
	}
}
