/*
 * Common base for controllers. It owns a DisposingHelper that collects cleanup steps registered by
 * subclasses, keeps the view, and derives the shell controller and session lazily from abstract
 * members that subclasses supply. The creation, lookup and online services are fetched from the
 * session on every access. Two transaction helpers run work against the context's session: one
 * lets exceptions reach the caller, the other reports them through the shell bootstrapper and
 * returns false. ReloadIfVisible uses a flag to tell the caller that the reload of a hidden view
 * is still pending.
 */
using System;
using System.Threading;
using DataObjects.NET;
using DataObjects.NET.Services;
using Alrato.Data;
using Alrato.Data.Exceptions;
using Alrato.Ff.App.Logic.Properties;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Services;

namespace Alrato.Ff.App.Logic {
	public abstract class ControllerBase: IDisposable {
		private readonly DisposingHelper disposer;
		private readonly IView view;
		private Session session;
		private ShellController shellController;
		public abstract ContextService Context { get; set; }

		protected ControllerBase(IView view) {
			disposer = new DisposingHelper(this);
			this.view = view;
		}

        public static bool IsActive { get; set; }

		protected abstract ShellController GetShellController();

		public ShellController ShellController {
			get { return shellController ?? (shellController = GetShellController()); }
		}

		public IView View {
			get { return view; }
		}

		public Session Session {
			// The session is cached on first access, so a later change of Context does not change
			// which session this returns.
			get { return session ?? (session = Context.Session); }
		}

		protected CreationService Create {
			get { return Session.GetService<CreationService>(); }
		}

		protected LookupService Lookup {
			get { return Session.GetService<LookupService>(); }
		}

		public OnlineService OnlineService {
			get { return Session.GetService<OnlineService>(); }
		}

		protected DisposingHelper Disposer {
			get { return disposer; }
		}

		public void Dispose() {
			disposer.Dispose();
		}
	    
		protected void ExecTransactionally(Session.TransactionalOperation handler)
        {
            // Uses an isolated transaction and does not catch exceptions.
            Alrato.Data.Utils.ExecTransactionally(Context.Session, TransactionMode.IsolatedTransaction, handler);
        }

	    public bool TryExecTransactionally(Session.TransactionalOperation handler, bool showExceptionMessage = true) {
			try {
                // Uses a non-isolated transaction; any exception is caught below.
                Alrato.Data.Utils.ExecTransactionally(Context.Session, TransactionMode.NonIsolatedTransaction, handler);
				return true;
			}
			catch (Exception ex) {
				// With showExceptionMessage false the failure is silent, but the method still
				// returns false.
				if (showExceptionMessage)
					ShellController.BootStrapper.HandleException(this, new ExceptionEventArgs(ex));
				return false;
			}
		}

        protected void ReloadIfVisible(ThreadStart reloadHandler, ref bool reload)
        {
            if (View.Visible)
            {
                // From a non-UI thread the reload is queued with BeginInvoke and may run after
                // this method has returned.
                if (View.InvokeRequired)
                    View.BeginInvoke(reloadHandler, new object[0]);
                else
                    reloadHandler();
                // reload ends up false when the reload ran or was queued, and true while the view
                // is hidden, so the caller knows a reload is still owed.
                reload = false;
            }
            else
                reload = true;

        }
	}
}
