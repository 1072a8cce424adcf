// Part of the stand-in for DataObjects.NET: Session, one user's view of a domain's objects: identity map,
// creation, queries, transactions, services and watcher notification.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using DataObjects.NET.ObjectModel;
using DataObjects.NET.Security;

namespace DataObjects.NET
{
	public class Session : IDisposable
	{
		/// <summary>A block of work run by ExecTransactionally.</summary>
		public delegate void TransactionalOperation();

		private readonly Dictionary<long, DataObject> objects = new Dictionary<long, DataObject>();
		private readonly HashSet<long> removedIds = new HashSet<long>();
		private readonly HashSet<DataObject> dirty = new HashSet<DataObject>();
		private readonly Dictionary<System.Type, DataService> services = new Dictionary<System.Type, DataService>();
		private readonly List<IDataObjectEventWatcher> objectWatchers = new List<IDataObjectEventWatcher>();
		private readonly List<ITransactionEventWatcher> transactionWatchers = new List<ITransactionEventWatcher>();
		private IDataObjectEventWatcher[] objectWatcherArray = new IDataObjectEventWatcher[0];
		private Transaction transaction;
		private int securityDisabled;
		private Culture culture;
		private long userId;
		private SystemObjects systemObjects;
		private bool disposed;

		internal Session(Domain domain, User user)
		{
			Domain = domain;
			culture = domain.Cultures.DefaultCulture;
			Utils = new OqlUtils();
		}

		internal void Start(long userId)
		{
			this.userId = userId;
			foreach (System.Type t in Domain.ServiceTypes)
				if (typeof(IDataObjectEventWatcher).IsAssignableFrom(t) || typeof(ITransactionEventWatcher).IsAssignableFrom(t))
					GetService(t);
		}

		public Domain Domain { get; private set; }
		public TypeCollection Types { get { return Domain.Types; } }
		public OqlUtils Utils { get; private set; }
		/// <summary>
		/// CommandTimeout and DefaultIsolationLevel are only stored in this stub and change
		/// nothing, whereas the library applies them to the database commands and transactions it
		/// opens.
		/// </summary>
		public int CommandTimeout { get; set; }
		public IsolationLevel DefaultIsolationLevel { get; set; }
		public bool IsReadOnly { get { return false; } }
		public bool IsDisposed { get { return disposed; } }

		public Culture Culture
		{
			get { return culture ?? Domain.Cultures.DefaultCulture; }
			set { culture = value; }
		}

		public User User { get { return userId == 0 ? null : this[userId] as User; } }

		public bool IsSecurityEnabled { get { return securityDisabled == 0 && userId != 0; } }

		public SystemObjects SystemObjects { get { return systemObjects ?? (systemObjects = new SystemObjects(this)); } }

		/// <summary>The innermost open transaction, or null.</summary>
		public Transaction Transaction { get { return transaction; } }

		#region Objects

		/// <summary>The object with this ID, or null when there is none.</summary>
		public DataObject this[long id]
		{
			get
			{
				if (id <= 0 || removedIds.Contains(id)) return null;
				DataObject o;
				if (objects.TryGetValue(id, out o)) return o;
				return Materialize(id);
			}
		}

		private DataObject Materialize(long id)
		{
			Domain.Record record = Domain.GetRecord(id);
			if (record == null) return null;
			ObjectModel.Type type = Domain.Types[record.TypeName];
			if (type == null || type.IsInterface) return null;
			DataObject o = (DataObject)Activator.CreateInstance(type.ProxyType, true);
			o.Attach(this, type, id, DataObjectState.Persisted);
			o.values = Persistence.CopyValues(record.Values);
			o.Version = record.Version;
			objects[id] = o;
			o.CallOnLoad(false);
			foreach (IDataObjectEventWatcher w in ObjectWatchers) w.OnDataObjectLoad(o, false);
			return o;
		}

		/// <summary>Reads an object again after another session committed it.</summary>
		internal void Refresh(long id, Domain.Record record)
		{
			DataObject o;
			if (!objects.TryGetValue(id, out o) || dirty.Contains(o)) return;
			if (record == null)
			{
				o.SetState(DataObjectState.Removed);
				objects.Remove(id);
				return;
			}
			bool skip = false;
			foreach (IDataObjectEventWatcher w in ObjectWatchers) w.OnDataObjectBeforeReload(o, ref skip);
			if (skip) return;
			o.values = Persistence.CopyValues(record.Values);
			o.Version = record.Version;
			o.CallOnLoad(true);
			foreach (IDataObjectEventWatcher w in ObjectWatchers) w.OnDataObjectLoad(o, true);
		}

		/// <summary>Every object of the type (or implementing the interface), in ID order.</summary>
		internal List<DataObject> AllObjects(System.Type type)
		{
			SortedSet<long> ids = new SortedSet<long>();
			foreach (KeyValuePair<long, Domain.Record> r in Domain.Records)
			{
				ObjectModel.Type t = Domain.Types[r.Value.TypeName];
				if (t != null && type.IsAssignableFrom(t.SourceType) && !removedIds.Contains(r.Key)) ids.Add(r.Key);
			}
			foreach (DataObject o in objects.Values)
				if (o.StoredState != DataObjectState.Removed && type.IsInstanceOfType(o)) ids.Add(o.ID);
			List<DataObject> result = new List<DataObject>();
			foreach (long id in ids)
			{
				DataObject o = this[id];
				if (o != null) result.Add(o);
			}
			return result;
		}

		public DataObject CreateObject(System.Type type, params object[] args)
		{
			ObjectModel.Type mt = Types[type];
			if (mt == null) throw new ArgumentException("Type " + type.FullName + " is not registered in the domain.", "type");
			if (mt.IsInterface) throw new ArgumentException("Interface " + type.FullName + " can't be instantiated.", "type");
			DataObject o = null;
			InNestedTransaction(() =>
			{
				o = (DataObject)Activator.CreateInstance(mt.ProxyType, true);
				o.Attach(this, mt, Domain.NewId(), DataObjectState.Created);
				Register(o);
				MarkDirty(o);
				o.SetCreating(true);
				try
				{
					o.CallOnCreate(args);
				}
				finally
				{
					o.SetCreating(false);
				}
				foreach (IDataObjectEventWatcher w in ObjectWatchers) w.OnDataObjectCreated(o);
				o.CallOnCreated();
			});
			return o;
		}

		public T CreateObject<T>(params object[] args) where T : class
		{
			return (T)(object)CreateObject(typeof(T), args);
		}

		private void Register(DataObject o)
		{
			objects[o.ID] = o;
			Undo(() => { objects.Remove(o.ID); o.Discard(); });
		}

		internal void Unregister(DataObject o)
		{
			DataObjectState old = o.StoredState;
			o.SetState(DataObjectState.Removed);
			objects.Remove(o.ID);
			removedIds.Add(o.ID);
			MarkDirty(o);
			Undo(() => { o.SetState(old); objects[o.ID] = o; removedIds.Remove(o.ID); });
		}

		public void RemoveObjects(long[] ids)
		{
			InNestedTransaction(() =>
			{
				foreach (long id in ids)
				{
					DataObject o = this[id];
					if (o != null) o.Remove();
				}
			});
		}

		public void RemoveObjects(IEnumerable objectsToRemove)
		{
			List<DataObject> list = objectsToRemove.OfType<DataObject>().ToList();
			InNestedTransaction(() => { foreach (DataObject o in list) o.Remove(); });
		}

		/// <summary>Clears the references of all other objects to an object being removed.</summary>
		internal void ClearReferencesTo(DataObject target)
		{
			List<DataObject> candidates = new List<DataObject>();
			foreach (KeyValuePair<long, Domain.Record> r in Domain.Records)
				if (!objects.ContainsKey(r.Key) && !removedIds.Contains(r.Key) && Persistence.Mentions(r.Value.Values, target.ID))
				{
					DataObject o = this[r.Key];
					if (o != null) candidates.Add(o);
				}
			foreach (DataObject o in objects.Values.ToList())
				if (o != target && o.StoredState != DataObjectState.Removed && !candidates.Contains(o) && Mentions(o, target))
					candidates.Add(o);
			foreach (DataObject o in candidates)
			{
				if (o.StoredState == DataObjectState.Removed) continue;
				foreach (KeyValuePair<string, object> v in o.values.ToList())
				{
					int at = v.Key.IndexOf('@');
					Field f = o.Type.Fields[at < 0 ? v.Key : v.Key.Substring(0, at)];
					if (f == null) continue;
					if (f.IsReference)
					{
						if (f.AutoFixup == Attributes.AutoFixupAction.None) continue;
						if (ReferenceEquals(v.Value, target) || (v.Value is ObjRef && ((ObjRef)v.Value).Id == target.ID))
							o.SetValue(f, at < 0 ? null : Domain.Cultures[v.Key.Substring(at + 1)], null);
					}
					else if (f.IsCollection)
					{
						DataObjectCollection c = (DataObjectCollection)o.GetCollection(f);
						if (c.ContainsId(target.ID)) c.Remove(target);
					}
				}
			}
		}

		private static bool Mentions(DataObject o, DataObject target)
		{
			foreach (object v in o.values.Values)
			{
				if (ReferenceEquals(v, target)) return true;
				if (v is ObjRef && ((ObjRef)v).Id == target.ID) return true;
				if (v is DataObjectCollection && ((DataObjectCollection)v).ContainsId(target.ID)) return true;
				if (v is IdList && Array.IndexOf(((IdList)v).Ids, target.ID) >= 0) return true;
			}
			return false;
		}

		public void Preload(IEnumerable<long> ids)
		{
			if (ids == null) return;
			foreach (long id in ids) { DataObject o = this[id]; }
		}

		#endregion

		#region Queries

		public Query CreateQuery() { return new Query(this, null); }
		public Query CreateQuery(string text) { return new Query(this, text); }
		public QueryResult CreateQueryResult() { return new QueryResult(this); }
		public QueryResult CreateQueryResult(long[] ids) { return new QueryResult(this, ids); }

		#endregion

		#region Transactions

		public TransactionController CreateTransactionController()
		{
			return CreateTransactionController(TransactionMode.Default);
		}

		public TransactionController CreateTransactionController(TransactionMode mode)
		{
			if ((mode & TransactionMode.SupressTransaction) != 0 || (mode & TransactionMode.Disabled) != 0)
				return new TransactionController(this, mode, null);
			return new TransactionController(this, mode, BeginTransaction());
		}

		public void ExecTransactionally(TransactionalOperation operation)
		{
			ExecTransactionally(TransactionMode.Default, operation);
		}

		public void ExecTransactionally(TransactionMode mode, TransactionalOperation operation)
		{
			TransactionController controller = CreateTransactionController(mode);
			try
			{
				operation();
				controller.Commit();
			}
			catch (Exception e)
			{
				controller.Rollback(e);
				throw;
			}
		}

		internal Transaction BeginTransaction()
		{
			Transaction t = new Transaction(this, transaction) { IsActive = true };
			transaction = t;
			foreach (ITransactionEventWatcher w in transactionWatchers.ToArray()) w.OnTransactionBegin(t);
			return t;
		}

		internal void CommitTransaction(Transaction t)
		{
			if (!t.IsActive) return;
			while (transaction != null && transaction != t) CommitTransaction(transaction);
			foreach (ITransactionEventWatcher w in transactionWatchers.ToArray()) w.OnBeforeTransactionCommit(t);
			if (t.IsOutermost)
			{
				try
				{
					Flush();
				}
				catch
				{
					RollbackTransaction(t);
					throw;
				}
			}
			else
				t.Outer.undo.AddRange(t.undo);
			t.IsActive = false;
			transaction = t.Outer;
			foreach (ITransactionEventWatcher w in transactionWatchers.ToArray()) w.OnTransactionCommit(t);
		}

		internal void RollbackTransaction(Transaction t)
		{
			if (!t.IsActive) return;
			while (transaction != null && transaction != t) RollbackTransaction(transaction);
			foreach (ITransactionEventWatcher w in transactionWatchers.ToArray()) w.OnBeforeTransactionRollback(t);
			for (int i = t.undo.Count - 1; i >= 0; i--) t.undo[i]();
			t.undo.Clear();
			t.IsActive = false;
			transaction = t.Outer;
			if (t.IsOutermost) dirty.Clear();
			foreach (ITransactionEventWatcher w in transactionWatchers.ToArray()) w.OnTransactionRollback(t);
		}

		/// <summary>Writes the changed objects to the domain (and its database).</summary>
		private void Flush()
		{
			if (dirty.Count == 0) return;
			List<DataObject> changed = dirty.ToList();
			dirty.Clear();
			Domain.Store(this, changed);
			foreach (DataObject o in changed)
			{
				if (o.StoredState == DataObjectState.Removed) removedIds.Remove(o.ID);
				else o.SetState(DataObjectState.Persisted);
				if (o.StoredState != DataObjectState.Removed)
					foreach (IDataObjectEventWatcher w in ObjectWatchers) w.OnDataObjectPersisted(o);
			}
		}

		/// <summary>Runs the action in the current transaction, or in one of its own when there is none.</summary>
		internal void InTransaction(Action action)
		{
			if (transaction != null) { action(); return; }
			InNestedTransaction(action);
		}

		/// <summary>Runs the action in a nested transaction, rolled back when the action fails.</summary>
		internal void InNestedTransaction(Action action)
		{
			Transaction t = BeginTransaction();
			try
			{
				action();
			}
			catch
			{
				RollbackTransaction(t);
				throw;
			}
			CommitTransaction(t);
		}

		internal void Undo(Action action)
		{
			if (transaction != null) transaction.undo.Add(action);
		}

		internal void MarkDirty(DataObject o)
		{
			dirty.Add(o);
			if (ObjectChanged != null) ObjectChanged(o);
		}

		internal event Action<DataObject> ObjectChanged;

		#endregion

		#region Services and watchers

		internal IDataObjectEventWatcher[] ObjectWatchers { get { return objectWatcherArray; } }

		public T GetService<T>() where T : class
		{
			return (T)GetService(typeof(T));
		}

		public object GetService(System.Type type)
		{
			DataService service;
			if (services.TryGetValue(type, out service)) return service;
			foreach (KeyValuePair<System.Type, DataService> s in services)
				if (type.IsAssignableFrom(s.Key)) return s.Value;
			if (!typeof(DataService).IsAssignableFrom(type))
				throw new ArgumentException(type.FullName + " is not a service.", "type");
			System.Type concrete = type;
			if (type.IsAbstract || !Domain.ServiceTypes.Contains(type))
				foreach (System.Type t in Domain.ServiceTypes)
					if (type.IsAssignableFrom(t) && t != type) { concrete = t; break; }
			service = (DataService)Activator.CreateInstance(ProxyBuilder.GetProxyType(concrete, null), true);
			services[type] = service;
			if (concrete != type) services[concrete] = service;
			service.Attach(this);
			if (service is IDataObjectEventWatcher)
			{
				objectWatchers.Add((IDataObjectEventWatcher)service);
				objectWatcherArray = objectWatchers.ToArray();
			}
			if (service is ITransactionEventWatcher)
				transactionWatchers.Add((ITransactionEventWatcher)service);
			service.CallOnCreate();
			return service;
		}

		#endregion

		#region Security

		internal IDisposable CreateSecurityDisabler()
		{
			securityDisabled++;
			return new Disabler(this);
		}

		internal void DisableSecurity() { securityDisabled++; }
		internal void EnableSecurity() { if (securityDisabled > 0) securityDisabled--; }

		private sealed class Disabler : IDisposable
		{
			private Session session;
			public Disabler(Session session) { this.session = session; }
			public void Dispose()
			{
				if (session != null) session.EnableSecurity();
				session = null;
			}
		}

		#endregion

		public void Dispose()
		{
			if (disposed) return;
			while (transaction != null) RollbackTransaction(transaction);
			disposed = true;
			Domain.SessionClosed(this);
		}
	}

	/// <summary>Helper functions of a session or domain.</summary>
	public class OqlUtils
	{
		/// <summary>The text as an OQL string literal.</summary>
		public string QuoteString(string text)
		{
			return "'" + (text ?? string.Empty).Replace("'", "''") + "'";
		}
	}
}
