/*
 * Delivery-note options whose Resolve returns a property's first non-default value along the
 * BasedOn chain.
 */
namespace Alrato.Ff.Core.Entities
{
    public abstract class DeliveryNoteOptions : DocumentOptionsBase
    {
        public virtual T Resolve<T>(GetTypeMemberValueHandler<T, DeliveryNoteOptions> propertyHandler)
        {
            return FallbackHelper.Get(this, propertyHandler);
        }
    }
}
