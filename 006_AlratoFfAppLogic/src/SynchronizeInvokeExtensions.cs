using System;
using System.ComponentModel;

namespace Alrato.Ff.App.Logic
{
    /// <summary>
    /// Lets the views, which are reached through ISynchronizeInvoke, be invoked with the arguments
    /// listed one by one, as Control.Invoke and Control.BeginInvoke allow.
    /// </summary>
    public static class SynchronizeInvokeExtensions
    {
        public static object Invoke(this ISynchronizeInvoke target, Delegate method, params object[] args)
        {
            return target.Invoke(method, args);
        }

        public static IAsyncResult BeginInvoke(this ISynchronizeInvoke target, Delegate method, params object[] args)
        {
            return target.BeginInvoke(method, args);
        }
    }
}
