// Part of the stand-in for DataObjects.NET: services (one per session, made from the registered abstract
// classes), the watcher interfaces through which services hear every object and transaction event of their
// session, reference search, change tracking, and marker types the program names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using DataObjects.NET.ObjectModel;
using DataObjects.NET.Serialization;

namespace DataObjects.NET
{
	/// <summary>Base of the per-session services; Session.GetService makes one per session and calls OnCreate.</summary>
	public abstract class DataService
	{
		private Session session;

		internal void Attach(Session session) { this.session = session; }
		internal void CallOnCreate() { OnCreate(); }

		public Session Session { get { return session; } }
		public Domain Domain { get { return session.Domain; } }

		protected virtual void OnCreate() { }

		protected IDisposable CreateSecurityDisabler() { return session.CreateSecurityDisabler(); }
		protected void DisableSecurity() { session.DisableSecurity(); }
		protected void EnableSecurity() { session.EnableSecurity(); }
	}

	/// <summary>Base of background jobs of a domain; Execute runs in a session of its own.</summary>
	public abstract class RuntimeService : DataService
	{
		public virtual void Execute() { }
		public virtual TimeSpan GetDelay(Exception e) { return TimeSpan.FromMinutes(10); }
	}

	/// <summary>A service that is told about every object event of its session.</summary>
	public interface IDataObjectEventWatcher
	{
		void OnDataObjectCreated(DataObject dataObject);
		void OnDataObjectPersisted(DataObject dataObject);
		void OnDataObjectRemove(DataObject dataObject);
		void OnDataObjectBeforeReload(DataObject dataObject, ref bool skipReload);
		void OnDataObjectLoad(DataObject dataObject, bool reload);
		void OnDataObjectSerializeIdentity(DataObject dataObject, Serializer serializer, SerializationInfo info, StreamingContext context);
		void OnDataObjectDeserializeIdentity(DataObject dataObject, ref DataObject deserializationResult, Serializer serializer, SerializationInfo info, StreamingContext context);
		void OnDataObjectSerializing(DataObject dataObject, Serializer serializer, SerializationInfo info, StreamingContext context, Hashtable fields);
		void OnDataObjectDeserializing(DataObject dataObject, Serializer serializer, SerializationInfo info, StreamingContext context, Hashtable fields);
		void OnDataObjectPropertyDeserializationError(DataObject dataObject, Serializer serializer, SerializationInfo info, StreamingContext context, string propertyName, Culture culture, Exception exception);
		void OnDataObjectDeserialized(DataObject dataObject, Serializer serializer);
		void OnDataObjectGraphDeserialized(DataObject dataObject, Serializer serializer);
		void OnDataObjectGetProperty(DataObject dataObject, string name, Culture culture, object value);
		void OnDataObjectSetProperty(DataObject dataObject, string name, Culture culture, object value);
		void OnDataObjectPropertyChanged(DataObject dataObject, string name, Culture culture, object value);
		void OnDataObjectPropertyContentChanging(DataObject dataObject, string name, Culture culture, object value);
		void OnDataObjectPropertyContentChanged(DataObject dataObject, string name, Culture culture, object value);
	}

	/// <summary>A service that is told when transactions of its session begin and end.</summary>
	public interface ITransactionEventWatcher
	{
		void OnTransactionBegin(Transaction transaction);
		void OnBeforeTransactionCommit(Transaction transaction);
		void OnTransactionCommit(Transaction transaction);
		void OnBeforeTransactionRollback(Transaction transaction);
		void OnTransactionRollback(Transaction transaction);
	}

	/// <summary>Counts the objects created, changed or removed in a session while it tracks.</summary>
	public class TrackingSet
	{
		private readonly Session session;
		private readonly TrackingOptions options;
		private readonly HashSet<long> created = new HashSet<long>();
		private readonly HashSet<long> changed = new HashSet<long>();
		private readonly HashSet<long> removed = new HashSet<long>();

		public TrackingSet(Session session, TrackingOptions options, bool startTracking)
		{
			this.session = session;
			this.options = options;
			if (startTracking) StartTracking();
		}

		public bool IsTracking { get; private set; }

		public void StartTracking()
		{
			if (IsTracking) return;
			IsTracking = true;
			session.ObjectChanged += OnChanged;
		}

		public void StopTracking()
		{
			if (!IsTracking) return;
			IsTracking = false;
			session.ObjectChanged -= OnChanged;
		}

		private void OnChanged(DataObject o)
		{
			if (o.State == DataObjectState.Removed) { if ((options & TrackingOptions.Removed) != 0) removed.Add(o.ID); }
			else if (o.State == DataObjectState.Created) { if ((options & TrackingOptions.Created) != 0) created.Add(o.ID); }
			else if ((options & TrackingOptions.Changed) != 0) changed.Add(o.ID);
		}

		public long[] CreatedIDs { get { return created.ToArray(); } }
		public long[] ChangedIDs { get { return changed.ToArray(); } }
		public long[] RemovedIDs { get { return removed.ToArray(); } }
		public int TotalCount { get { return created.Union(changed).Union(removed).Count(); } }
	}
}

namespace DataObjects.NET.Services
{
	/// <summary>Finds the objects that refer to a given object.</summary>
	public abstract class ReferenceSearchService : DataService
	{
		/// <summary>Objects of the type (or its descendants) with a reference or collection entry pointing at the target.</summary>
		public virtual IEnumerable FindReferers(System.Type referrerType, DataObject target)
		{
			List<DataObject> result = new List<DataObject>();
			if (target == null) return result;
			foreach (DataObject o in Session.AllObjects(referrerType ?? typeof(DataObject)))
			{
				foreach (Field f in o.Type.Fields)
				{
					if (f.IsReference && ReferenceEquals(o.GetValue(f, f.Translatable ? Session.Culture : null), target)
						|| f.IsCollection && ((DataObjectCollection)o.GetCollection(f)).Contains(target))
					{
						result.Add(o);
						break;
					}
				}
			}
			return result;
		}

		public IEnumerable FindReferers(DataObject target) { return FindReferers(typeof(DataObject), target); }
	}
}

namespace DataObjects.NET.Serialization
{
	/// <summary>Serializer of object graphs; named by the watcher interface only.</summary>
	public class Serializer
	{
	}
}

namespace DataObjects.NET.Versionizing
{
	/// <summary>Information about a committed transaction; named by the program only.</summary>
	public abstract class TransactionInfo : DataObject
	{
	}
}

namespace DataObjects.NET.Offline
{
	/// <summary>Disconnected copy of a persistent object; named by the program only.</summary>
	[Serializable]
	public class DataObject
	{
		public long ID { get; set; }
	}
}
