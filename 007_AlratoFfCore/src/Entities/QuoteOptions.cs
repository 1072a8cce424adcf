/*
 * Quote options add DaysValid, resolved along the BasedOn chain. As it is an int?, only null falls
 * back, so a DaysValid of 0 is used as is.
 */
using DataObjects.NET.Attributes;

namespace Alrato.Ff.Core.Entities
{
    public abstract class QuoteOptions : DocumentOptionsBase
    {
        public abstract int? DaysValid { get; set; }

        [NotPersistent]
        public virtual int? DaysValidResolved
        {
            get { return Resolve(o => o.DaysValid); }
        }

        public virtual T Resolve<T>(GetTypeMemberValueHandler<T, QuoteOptions> propertyHandler)
        {
            return FallbackHelper.Get(this, propertyHandler);
        }
    }
}
