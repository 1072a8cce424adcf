/*
 * Resolves a property on an object first and then on each ancestor along its BasedOn chain, taking
 * the first non-default value.
 */
using System.Collections.Generic;
using DataObjects.NET;

namespace Alrato.Ff.Core.Entities
{
    public static class FallbackHelper
    {
        public static TValue Get<TValue, TType>(TType instance, GetTypeMemberValueHandler<TValue, TType> propertyHandler) where TType : class, IBasedOnSupport
        {
            return Get(instance, propertyHandler, GetBasedOn(instance));
        }
        private static IEnumerable<GetTypeInstanceHandler<T>> GetBasedOn<T>(T layout) where T : class, IBasedOnSupport
        {
            // The chain ends at the first BasedOn that is null or not of type T. Being lazy, it
            // never visits ancestors past the first hit.
            for (var basedOn = layout.BasedOn as T; basedOn != null; basedOn = basedOn.BasedOn as T)
            {
                // Each delegate captures its own copy, because the loop variable is shared across
                // iterations.
                var basedOnReference = basedOn;

                yield return () => basedOnReference;
            }
        }

        public static TValue Get<TValue, TType>(TType instance, GetTypeMemberValueHandler<TValue, TType> propertyHandler, IEnumerable<GetTypeInstanceHandler<TType>> fallbackHandler)
        {
            var value = propertyHandler(instance);
            // Default counts as unset. For int a stored 0, or for bool false, falls through to the
            // ancestors, while for int? only null does.
            if (!Equals(value, default(TValue)))
            {
                return value;
            }

            foreach (var instanceHandler in fallbackHandler)
            {
                value = propertyHandler(instanceHandler());
                if (!Equals(value, default(TValue)))
                {
                    return value;
                }
            }
            return default(TValue);
        }
    }
}
