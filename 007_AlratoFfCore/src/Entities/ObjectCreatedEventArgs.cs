/*
 * Event arguments carrying a created object, set at construction and read-only afterwards.
 */
using System;

namespace Alrato.Ff.Core.Entities
{
    public class ObjectCreatedEventArgs<T> : EventArgs
    {
        public T Object { get; private set; }
        
        public ObjectCreatedEventArgs(T @object)
        {
            Object = @object;
        }
    }
}
