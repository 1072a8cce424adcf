/*
 * Sales-order options whose Resolve returns a property's first non-default value along the BasedOn
 * chain.
 */
namespace Alrato.Ff.Core.Entities
{
    public abstract class SalesOrderOptions : DocumentOptionsBase
    {
        public virtual T Resolve<T>(GetTypeMemberValueHandler<T, SalesOrderOptions> propertyHandler)
        {
            return FallbackHelper.Get(this, propertyHandler);
        }
    }
}
