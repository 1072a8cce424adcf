using DataObjects.NET;
using DataObjects.NET.Attributes;

namespace Alrato.Ff.Core.Entities
{
	/// <summary>
	/// Adds item-related print settings, the columns a layout prints (Print...) and the item values it
	/// handles (Handle...); null takes the base layout's setting. PrintProductCode defaults to false
	/// when unset across the chain.
	/// </summary>
	public abstract class ItemsDocumentLayout : DocumentLayout
	{
		[Nullable]
		public abstract bool? PrintProductCode { get; set; }

		[Nullable]
		public abstract bool? PrintProductPosition { get; set; }

		[Nullable]
		public abstract bool? PrintProductQuantity { get; set; }

		[Nullable]
		public abstract bool? PrintProductUnit { get; set; }

		[Nullable]
		public abstract bool? HandleUnit { get; set; }

		[Nullable]
		public abstract bool? PrintTotal { get; set; }

		[Nullable]
		public abstract bool? HandleVat { get; set; }

		[Nullable]
		public abstract bool? PrintVat { get; set; }

		[Nullable]
		public abstract bool? HandleDiscount { get; set; }

		[Nullable]
		public abstract bool? PrintDiscount { get; set; }

		[Nullable]
		public abstract bool? PrintDate { get; set; }

		[Nullable]
		public abstract bool? HandleDate { get; set; }

		[NotPersistent]
		public virtual bool PrintProductCodeResolved
		{
			get { return Resolve(l => l.PrintProductCode) ?? false; }
		}

		private T Resolve<T>(GetTypeMemberValueHandler<T, ItemsDocumentLayout> propertyHandler)
		{
			return FallbackHelper.Get(this, propertyHandler);
		}

		/// <summary>
		/// Static form, so callers can resolve a setting from a layout reference they already hold.
		/// </summary>
		public static T Resolve<T>(ItemsDocumentLayout obj, GetTypeMemberValueHandler<T, ItemsDocumentLayout> propertyHandler)
		{
			return FallbackHelper.Get(obj, propertyHandler);
		}
	}
}
