/*
 * Credit-note options whose Resolve overload lets selectors read CreditNoteOptions members through
 * FallbackHelper.Get.
 */
using DataObjects.NET;
using Alrato.Common;

namespace Alrato.Ff.Core.Entities
{
	public abstract class CreditNoteOptions : DocumentOptionsBase
	{
		public virtual T Resolve<T>(GetTypeMemberValueHandler<T, CreditNoteOptions> propertyHandler)
		{
			return FallbackHelper.Get(this, propertyHandler);
		}
	}
}
