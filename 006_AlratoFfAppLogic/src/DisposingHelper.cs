using System;
using System.Threading;
using System.Collections.Generic;
using System.Diagnostics;
using Alrato.Ff.App.Logic.Exceptions;

namespace Alrato.Ff.App.Logic
{
    /// <summary>Provides v-table-like service/helper for disposing of objects and their resources via
    /// value based deligate chain. One single instance should be used per one target class which could be disposed.</summary>
    /// <remarks>There Should not be used instances of this class without owner or with different owner types.</remarks>
    public class DisposingHelper: IDisposable
    {
        #region Disposer: DisposeHandler
        /// <summary>Delegate to avoid any type of dependancies with holder class.</summary>
        public delegate void DisposeHandler();
        #endregion

        private readonly object disposeLock= new object();
        private readonly Stack<DisposeHandler> safeDisposers = new Stack<DisposeHandler>(4);
        private Stack<DisposeHandler> unmanagedDisposers;
        private bool isDisposed;
        private bool isDisposing;
        private LocalDataStoreSlot isDisposingInThreadSlot;
        private readonly object owner;

        #region Interface: IsDisposingInThread
        /// <summary>Checks whether object is disposing in thread.</summary>
        /// <remarks>True-value prevents from makeing something on itself, such as closing, committing changes, etc.</remarks>
        public bool IsDisposingInThread
        {
            [DebuggerStepThrough]
            get
            {
                if(null==isDisposingInThreadSlot)
                    return false;
                var value= Thread.GetData(isDisposingInThreadSlot);
                return value is bool && (bool)value;
            }
        }
        #endregion

        #region Interface: IsDisposed
        public bool IsDisposed
        {
            get
            {
                bool result;
                lock(disposeLock)
                    result= isDisposed;
                return result;
            }
        }
        #endregion

        #region Interface: Owner
        public object Owner
        {
            [DebuggerStepThrough]
            get{return owner;}
        }
        #endregion

        #region Interface: IsDisposing
        /// <summary>Checks whether object is now disposing.</summary>
        /// <remarks>True value means that the instance of this class is in the process of diposing.</remarks>
        public bool IsDisposing
        {
            [DebuggerStepThrough]
            get{return isDisposing;}
        }
        #endregion

        #region Constructor
        public DisposingHelper(object owner)
        {
            this.owner= owner;
        }
        #endregion

        #region Iface
        /// <summary>Disposes all structures under control.</summary>
        public void Dispose()
        {
            // Runs the managed disposers as well as the unmanaged ones, then suppresses
            // finalization for both the owner and this helper.
            Dispose(true);
            GC.SuppressFinalize(owner);
            GC.SuppressFinalize(this);
        }

        public void Register(DisposeHandler handler)
        {
            // Handlers run in reverse order of registration because they are kept on a stack, so
            // later registrations are undone first.
            safeDisposers.Push(handler);
        }

        /// <summary>
        /// Unmanaged handlers run even when Dispose(false) skips the managed ones; the stack is
        /// created on first use.
        /// </summary>
        public void RegisterUnmanaged(DisposeHandler handler)
        {
            if(null==unmanagedDisposers)
                unmanagedDisposers= new Stack<DisposeHandler>();

            unmanagedDisposers.Push(handler);
        }

        public void EnsureNotDisposed()
        {
            // While disposal is in progress, only the disposing thread (flagged via its data slot)
            // may still use the owner; other threads get ObjectDisposedException.
            if(isDisposing && !IsDisposingInThread)
                throw new ObjectDisposedException(GetType().FullName);

            lock(disposeLock)
                if(isDisposed)
                    throw new ObjectDisposedException(GetType().FullName);
        }

        public void Dispose(bool disposing)
        {
            // Unlocked early exit; the check is repeated inside the lock so two concurrent callers
            // dispose only once.
            if(isDisposed)
                return;

            lock(disposeLock)
            {
                if(isDisposed)
                    return;

                // A fresh thread slot marks the disposing thread so IsDisposingInThread is true
                // only there while handlers run.
                isDisposingInThreadSlot= Thread.AllocateDataSlot();
                Thread.SetData(isDisposingInThreadSlot, true);
                isDisposing= true;
            
                try
                {
                    try
                    {
                        if(disposing)
                            RunDisposers(safeDisposers);
                    }
                    finally
                    {
                        if(null!=unmanagedDisposers)
                            RunDisposers(unmanagedDisposers);
                    }
                }
                finally
                {
                    // Throwing here replaces any DisposingErrorException in flight and leaves
                    // isDisposed false and the thread flag set. With Dispose(false), managed
                    // handlers are not expected to have run.
                    if((disposing && safeDisposers.Count>0) || (null!=unmanagedDisposers && unmanagedDisposers.Count>0))
                        throw new InvalidOperationException("Not all disposers were run.");

                    isDisposed= true;
                    isDisposing= false;

                    Thread.SetData(isDisposingInThreadSlot, false);
                }
            }
        }
        #endregion

        private void RunDisposers(Stack<DisposeHandler> disposers)
        {
            var exceptions= new List<Exception>(disposers.Count);

            RunDisposers(exceptions, disposers);
            // All handlers run even if some throw; the collected exceptions are wrapped, with the
            // last failure as the inner exception.
            if(exceptions.Count>0)
                throw new DisposingErrorException(exceptions.ToArray(), owner.GetType(), exceptions[exceptions.Count-1]);
        }

        /// <summary>
        /// Recursion through finally guarantees every remaining handler is popped after a failure;
        /// recursion depth equals the handler count.
        /// </summary>
        private static void RunDisposers(ICollection<Exception> exceptions, Stack<DisposeHandler> disposers)
        {
            if(0==disposers.Count)
                return;

            try
            {
                disposers.Pop()();
            }
            catch(Exception e)
            {
                exceptions.Add(e);
            }
            finally
            {
                RunDisposers(exceptions, disposers);
            }
        }
    }
}
