/*
 * Generic event arguments carrying a single read-only payload of type T.
 */
using System;

namespace Alrato.Ff.App.Logic
{
    [Serializable]
    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T data) { Data = data; }
        public T Data { get; private set; }
    }
}
