using DataObjects.NET;
using DataObjects.NET.Attributes;

namespace Alrato.Ff.Core.Entities
{
	/// <summary>
	/// Adds item-related print settings; PrintProductCode defaults to false when unset across the
	/// chain.
	/// </summary>
	public abstract class ItemsDocumentLayout : DocumentLayout
	{
		[Nullable]
		public abstract bool? PrintProductCode { get; set; }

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
