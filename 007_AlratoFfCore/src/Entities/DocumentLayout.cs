/*
 * Defines a named print layout that can be based on another layout. Each nullable setting left
 * unset is resolved along the BasedOn chain through FallbackHelper.Get. The non-persistent
 * ...Resolved properties expose these resolved values, and the logo size and alignment ones use
 * fixed defaults when nothing in the chain sets them. OnCreate attaches the layout to an owning
 * collection. OnSetProperty rejects any BasedOn value that would close a cycle, which keeps the
 * chain finite for resolution.
 */
using System;
using System.Drawing;
using DataObjects.NET;
using DataObjects.NET.Attributes;
using Alrato.Ff.Core.Exceptions;

namespace Alrato.Ff.Core.Entities
{
	public abstract class DocumentLayout : OwnedEntity, IBasedOnSupport
	{
		[Length(50)]
		public abstract string Name { get; set; }

		[BlockDeletion]
		[Nullable]
		public abstract DocumentLayout BasedOn { get; set; }

		[Nullable]
		public abstract Image Logo { get; set; }

		[Length(100)]
		[Nullable]
		public abstract string LogoText { get; set; }

		public abstract float? MaxLogoHeight { get; set; }

		public abstract float? MaxLogoWidth { get; set; }

		public abstract LogoAlignment? LogoAlignment { get; set; }

		[Length(50)]
		[Nullable]
		public abstract string StyleSheet { get; set; }

		[Length(50)]
		[Nullable]
		public abstract string Template { get; set; }

		[Length(50)]
		[Nullable]
		public abstract string PageHeaderTemplate { get; set; }

		[SqlType(SqlType.Text)]
		[Nullable]
		public abstract string Footer1 { get; set; }

		[SqlType(SqlType.Text)]
		[Nullable]
		public abstract string Footer2 { get; set; }

		[SqlType(SqlType.Text)]
		[Nullable]
		public abstract string Footer3 { get; set; }

		[SqlType(SqlType.Text)]
		[Nullable]
		public abstract string Footer4 { get; set; }

		#region IBasedOnSupport Members

		/// <summary>
		/// Exposes the typed BasedOn through IBasedOnSupport for code that works on any based-on
		/// entity.
		/// </summary>
		IBasedOnSupport IBasedOnSupport.BasedOn
		{
			get { return BasedOn; }
		}

		#endregion

		/// <summary>
		/// The collection is checked before anything is set, and its Owner becomes the layout's
		/// owner. The layout adds itself to the collection only after BasedOn and Name are set, so
		/// BasedOn has already passed the cycle check in OnSetProperty.
		/// </summary>
		protected virtual void OnCreate(DataObjectCollection collection, DocumentLayout basedOn, string name)
		{
			if (collection == null)
				throw new ArgumentNullException("collection");
			OnCreate(collection.Owner);
			BasedOn = basedOn;
			Name = name;
			collection.Add(this);
		}

		[NotPersistent]
		public virtual Image LogoResolved
		{
			get { return Resolve(l => l.Logo); }
		}

		[NotPersistent]
		public virtual string LogoTextResolved
		{
			get { return Resolve(l => l.LogoText); }
		}

		/// <summary>
		/// When no layout in the chain sets a height, Resolve yields null and 2.0 is used. Width
		/// and alignment below work the same way, with 8.0 and Right.
		/// </summary>
		[NotPersistent]
		public virtual float MaxLogoHeightResolved
		{
			get { return Resolve(l => l.MaxLogoHeight) ?? 2.0f; }
		}

		[NotPersistent]
		public virtual float MaxLogoWidthResolved
		{
			get { return Resolve(l => l.MaxLogoWidth) ?? 8.0f; }
		}

		[NotPersistent]
		public virtual LogoAlignment LogoAlignmentResolved
		{
			get { return Resolve(l => l.LogoAlignment) ?? Core.Entities.LogoAlignment.Right; }
		}

		[NotPersistent]
		public virtual string StyleSheetResolved
		{
			get { return Resolve(l => l.StyleSheet); }
		}

		[NotPersistent]
		public virtual string TemplateResolved
		{
			get { return Resolve(l => l.Template); }
		}

		[NotPersistent]
		public virtual string PageHeaderTemplateResolved
		{
			get { return Resolve(l => l.PageHeaderTemplate); }
		}

		[NotPersistent]
		public virtual string Footer1Resolved
		{
			get { return Resolve(l => l.Footer1); }
		}

		[NotPersistent]
		public virtual string Footer2Resolved
		{
			get { return Resolve(l => l.Footer2); }
		}

		[NotPersistent]
		public virtual string Footer3Resolved
		{
			get { return Resolve(l => l.Footer3); }
		}

		[NotPersistent]
		public virtual string Footer4Resolved
		{
			get { return Resolve(l => l.Footer4); }
		}

		/// <summary>
		/// Private helper so the resolved properties can use selectors typed to DocumentLayout.
		/// </summary>
		private T Resolve<T>(GetTypeMemberValueHandler<T, DocumentLayout> propertyHandler)
		{
			return FallbackHelper.Get(this, propertyHandler);
		}

		#region Overrides

		protected override void OnSetProperty(string name, Culture culture, object value)
		{
			// Setting BasedOn to null clears the link without any check.
			if (name == "BasedOn" && value != null)
			{
				// check cycle in BasedOn structure
				var check = (DocumentLayout) value;
				// Walks up from the proposed base, and reaching this layout means a cycle.
				// Example: B is based on A, then setting A.BasedOn = B visits B, then B.BasedOn is
				// A, which equals this, so CircularBasedOnException is thrown.
				while (check != null)
				{
					if (check == this)
						throw new CircularBasedOnException();
					check = check.BasedOn;
				}
			}
			base.OnSetProperty(name, culture, value);
		}

		public override string ToString()
		{
			return Name;
		}

		#endregion
	}
}
