/*
 * Holds the settings shared by document option sets: email template, layout, number series and two
 * messages. Each of them may be left null and is then resolved along the BasedOn chain through
 * FallbackHelper.Get. The non-persistent ...Resolved properties are shortcuts for those lookups.
 * OnCreate sets the owner first, then the base options.
 */
using System;
using DataObjects.NET;
using DataObjects.NET.Attributes;
using Alrato.Ff.Core.Exceptions;

namespace Alrato.Ff.Core.Entities
{
	[Abstract]
	public abstract class DocumentOptionsBase : OwnedEntity, IBasedOnSupport
	{
		#region Abstract properties

		/// <summary>
		/// Has no public setter; OnCreate stores it through SetProtectedProperty, so the base
		/// options are fixed when the options are created.
		/// </summary>
		[BlockDeletion]
		[Nullable]
		public abstract DocumentOptionsBase BasedOn { get; }

		[BlockDeletion]
		[Nullable(true)]
		public abstract EmailTemplate EmailTemplate { get; set; }

		[BlockDeletion]
		[Nullable(true)]
		public abstract DocumentLayout Layout { get; set; }

		[BlockDeletion]
		[Nullable(true)]
		public abstract NumberSeries NumberSeries { get; set; }

		[Nullable(true)]
		[SqlType(SqlType.Text)]
		public abstract string Message1 { get; set; }

		[Nullable(true)]
		[SqlType(SqlType.Text)]
		public abstract string Message2 { get; set; }

		#endregion

		#region IBasedOnSupport Members

		IBasedOnSupport IBasedOnSupport.BasedOn
		{
			get { return BasedOn; }
		}

		#endregion

		#region Virtual properties

		[NotPersistent]
		public virtual EmailTemplate EmailTemplateResolved
		{
			get { return Resolve(o => o.EmailTemplate); }
		}

		[NotPersistent]
		public virtual DocumentLayout LayoutResolved
		{
			get { return Resolve(o => o.Layout); }
		}

		[NotPersistent]
		public virtual NumberSeries NumberSeriesResolved
		{
			get { return Resolve(o => o.NumberSeries); }
		}

		[NotPersistent]
		public virtual string Message1Resolved
		{
			get { return Resolve(o => o.Message1); }
		}

		[NotPersistent]
		public virtual string Message2Resolved
		{
			get { return Resolve(o => o.Message2); }
		}

		#endregion

		#region OnCreate

		protected virtual void OnCreate(DataObject owner, DocumentOptionsBase basedOn)
		{
			OnCreate(owner);
			SetProtectedProperty("BasedOn", basedOn);
		}

		#endregion

		#region Helper methods

		/// <summary>
		/// Gets the property value selected by <paramref name="propertyHandler"/> of these options,
		/// going up the BasedOn hierarchy if not set.
		/// </summary>
		public virtual T Resolve<T>(GetTypeMemberValueHandler<T, DocumentOptionsBase> propertyHandler)
		{
			// Subclasses add overloads whose selectors are typed to their own class, as
			// CreditNoteOptions does, and all of them delegate to this same helper.
			return FallbackHelper.Get(this, propertyHandler);
		}

		#endregion
	}
}
