// Part of the stand-in for DataObjects.NET: transactions of a session. They nest; each keeps an undo log, so a
// rollback really returns the objects to their state at the transaction's start; the outermost commit writes
// the changed objects to the domain's database. [Transactional] methods of the generated subclasses open
// theirs through TransactionalCall.
using System;
using System.Collections.Generic;

namespace DataObjects.NET
{
	/// <summary>A (possibly nested) transaction of a session.</summary>
	public class Transaction
	{
		internal readonly List<Action> undo = new List<Action>();

		internal Transaction(Session session, Transaction outer)
		{
			Session = session;
			Outer = outer;
		}

		public Session Session { get; private set; }
		public Transaction Outer { get; private set; }
		public bool IsOutermost { get { return Outer == null; } }
		public bool IsActive { get; internal set; }
	}

	/// <summary>Ends the transaction it opened with Commit or Rollback.</summary>
	public class TransactionController : IDisposable
	{
		private readonly Session session;
		private readonly TransactionMode mode;
		private bool finished;

		internal TransactionController(Session session, TransactionMode mode, Transaction transaction)
		{
			this.session = session;
			this.mode = mode;
			Transaction = transaction;
		}

		/// <summary>The transaction opened by this controller; null when it joined none.</summary>
		public Transaction Transaction { get; private set; }
		public Session Session { get { return session; } }
		public bool IsFinished { get { return finished; } }

		public void Commit()
		{
			if (finished) return;
			finished = true;
			if (Transaction != null) session.CommitTransaction(Transaction);
		}

		public void Rollback()
		{
			if (finished) return;
			finished = true;
			if (Transaction != null) session.RollbackTransaction(Transaction);
		}

		public void Rollback(Exception reason)
		{
			Rollback();
		}

		/// <summary>Commits when no exception is given, otherwise rolls back.</summary>
		public void CommitOrRollback(Exception exception)
		{
			if (exception == null) Commit();
			else Rollback(exception);
		}

		public void Dispose()
		{
			if (finished) return;
			if ((mode & TransactionMode.AutoCommitOnDispose) != 0) Commit();
			else Rollback();
		}
	}

	/// <summary>Called by the generated overrides of [Transactional] methods around the call of the base method.</summary>
	internal static class TransactionalCall
	{
		/// <summary>Modes that leave the method to whatever transaction is there (or none).</summary>
		private const TransactionMode Untouched = TransactionMode.Disabled | TransactionMode.SupressTransaction | TransactionMode.External;

		internal static bool Opens(TransactionMode mode)
		{
			return (mode & Untouched) == 0;
		}

		/// <summary>TransactionRequired joins the current transaction and opens one only when there is none;
		/// New and Default run in a transaction of their own (nested in the current one), so a failing call
		/// undoes just its own changes.</summary>
		internal static TransactionController Begin(object target, int mode)
		{
			TransactionMode m = (TransactionMode)mode;
			Session session = target is DataObject ? ((DataObject)target).Session : target is DataService ? ((DataService)target).Session : null;
			if (session == null || session.IsDisposed || !Opens(m)) return null;
			if ((m & TransactionMode.TransactionRequired) != 0 && (m & TransactionMode.New) == 0 && session.Transaction != null) return null;
			return new TransactionController(session, m, session.BeginTransaction());
		}

		internal static void Commit(TransactionController controller)
		{
			if (controller != null) controller.Commit();
		}

		internal static void Fail(Exception e, TransactionController controller)
		{
			if (controller != null) controller.Rollback(e);
		}
	}
}
