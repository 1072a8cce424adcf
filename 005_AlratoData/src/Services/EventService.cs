/*
 * Turns DataObjects.NET object and transaction callbacks into notifications for static
 * subscribers. Before-create, before-change and before-delete events are raised at once and wait
 * for their handlers; a handler that sets Cancel makes the callback throw ChangeCanceledException.
 * After-change events and deferred custom events are queued per transaction: each begin opens a
 * queue, a commit merges that queue into whichever queue is current at that point, a rollback
 * discards it, and commit of the outermost transaction runs FlushEvents. Outside a transaction,
 * events are delivered immediately. A static registry keyed by event name lets callers raise
 * custom events, either immediately or deferred until commit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DataObjects.NET;
using System.Windows.Forms;
using System.Runtime.Serialization;
using DataObjects.NET.Serialization;
using DataObjects.NET.Versionizing;
using DataObjects.NET.Attributes;
using Alrato.Data.Exceptions;
using Alrato.Data.Entities;
using Alrato.Data.Services;
using DataObject = DataObjects.NET.DataObject;

namespace Alrato.Data.Services {
	// Class:
	//   EventService
	
	// Description:
	//   Abstract base class for services who need to raise events on data changes.
	
	public abstract class EventService : DataService, ITransactionEventWatcher, IDataObjectEventWatcher {
		/// <summary>
		/// A delegate paired with its argument array, stored in the after-commit queues and invoked
		/// later by FlushEvents.
		/// </summary>
		class EventInstance {
			private readonly Delegate handler;
			private readonly object[] parameters;

			public EventInstance(Delegate handler, object[] parameters) {
				this.parameters = parameters;
				this.handler = handler;
			}

			public Delegate Handler { get { return handler; } }

			public object[] Parameters { get { return parameters; } }
		}

		/// <summary>
		/// One registry entry for RaiseEvent: the handler plus whether it waits for commit.
		/// </summary>
		public class EventListener {
			readonly Delegate handler;
			readonly bool invokeAfterCommit;

			public EventListener(Delegate handler, bool invokeAfterCommit) {
				this.handler = handler;
				this.invokeAfterCommit = invokeAfterCommit;
			}

			public bool InvokeAfterCommit { get { return invokeAfterCommit; } }

			public Delegate Handler { get { return handler; } }

			public override bool Equals(object obj) {
				if (obj.GetType() != this.GetType()) return false;

				EventListener other = (EventListener)obj;
				// Delegate equality compares target and method, so two separately created
				// delegates for the same method on the same object count as one listener, while
				// one handler registered with both flag values counts as two.
				return other.invokeAfterCommit == invokeAfterCommit && other.handler == handler;
			}

			public override int GetHashCode() {
				// Negating for the after-commit flag keeps equal listeners equal in hash while
				// usually separating the two flag variants; a handler hash of 7 gives 7 or -7.
				return handler.GetHashCode() * (invokeAfterCommit ? -1 : 1);
			}
		}

		/// <summary>
		/// Top-level queue of deferred invocations, used when no transaction is current or the
		/// current one has no entry; the dictionary below holds one queue per open transaction.
		/// </summary>
		readonly List<EventInstance> eventsAfterCommit = new List<EventInstance>();
		readonly Dictionary<Transaction, List<EventInstance>> eventsAfterCommitPrTransaction = new Dictionary<Transaction, List<EventInstance>>();

		/// <summary>
		/// Same split for queued change events, which FlushEvents sends as one batch to
		/// AfterChanges.
		/// </summary>
		readonly ChangeEventArgsCollection eventsCol = new ChangeEventArgsCollection();
		readonly Dictionary<Transaction, ChangeEventArgsCollection> eventsColPrTransaction = new Dictionary<Transaction, ChangeEventArgsCollection>();

		/// <summary>
		/// Objects whose BeforeChanged is being raised, so a handler that sets a property on the
		/// same object does not raise BeforeChanged again for it.
		/// </summary>
		readonly List<DataObject> inBeforeEvent = new List<DataObject>();
		/// <summary>
		/// Objects seen while IsCreating; their property changes raise no Change event. Entries are
		/// cleared only after a flush that had events to send.
		/// </summary>
		readonly List<DataObject> newlyCreated = new List<DataObject>();
		/// <summary>
		/// Keyed by object only, so it holds the value captured by the latest set call on that
		/// object, whichever property that was.
		/// </summary>
		readonly Dictionary<DataObject, object> oldValue = new Dictionary<DataObject, object>();
		private bool disabled;
		/// <summary>
		/// Set while FlushEvents dispatches, so a commit during dispatch does not start a nested
		/// flush.
		/// </summary>
		private bool isFlushingEvents;

		[Transactional(TransactionMode.Disabled)]
		private ChangeEventArgsCollection EventsCol {
			get {
				// Resolves to the queue of the current transaction when one was opened for it,
				// otherwise to the top-level queue.
				if (Session.Transaction != null && eventsColPrTransaction.ContainsKey(Session.Transaction))
					return eventsColPrTransaction[Session.Transaction];
				return eventsCol;
			}
		}

		[Transactional(TransactionMode.Disabled)]
		private List<EventInstance> EventsAfterCommit {
			get {
				if (Session.Transaction != null && eventsAfterCommitPrTransaction.ContainsKey(Session.Transaction))
					return eventsAfterCommitPrTransaction[Session.Transaction];
				return eventsAfterCommit;
			}
		}

		/// <summary>
		/// Indicates if all events raised should be skipped.
		/// </summary>
		[Transactional(TransactionMode.Disabled)]
		public bool Disabled {
			get { return disabled; }
			set { disabled = value; }
		}

		private static List<Type> skipTypes;

		/// <summary>
		/// Gets or sets the list of types that should not raise events.
		/// </summary>
		public static List<Type> SkipTypes {
			// Built lazily on first read with three default types; the list is static and shared,
			// so additions affect every service instance.
			get {
				if (skipTypes == null) {
					skipTypes = new List<Type>();
					skipTypes.Add(typeof(QueryNavigator));
					skipTypes.Add(typeof(Alrato.Data.Entities.Query));
					skipTypes.Add(typeof(TransactionInfo));
				}
				return skipTypes;
			}
		}

		[Transactional(TransactionMode.Disabled)]
		public void OnTransactionCommit(Transaction transaction) {
			if (eventsColPrTransaction.ContainsKey(transaction)) {
				EventsCol.AddRange(eventsColPrTransaction[transaction]);
				eventsColPrTransaction.Remove(transaction);
			}
			if (eventsAfterCommitPrTransaction.ContainsKey(transaction)) {
				// Like the line above, this folds into the enclosing transaction's queue when one
				// is current.
				EventsAfterCommit.AddRange(eventsAfterCommitPrTransaction[transaction]);
				eventsAfterCommitPrTransaction.Remove(transaction);
			}

			// Only the outermost commit delivers; inner commits just merge their queues upward.
			if (transaction.IsOutermost && !isFlushingEvents) {
				FlushEvents();
			}
		}

		[Transactional(TransactionMode.Disabled)]
		public void OnTransactionBegin(Transaction transaction) {
			// Dictionary.Add throws if the same transaction begins twice without commit or
			// rollback.
			eventsColPrTransaction.Add(transaction, new ChangeEventArgsCollection());
			eventsAfterCommitPrTransaction.Add(transaction, new List<EventInstance>());
		}

		[Transactional(TransactionMode.Disabled)]
		public void OnTransactionRollback(Transaction transaction) {
			// Rollback drops this transaction's queues, including events merged into them from
			// inner transactions that had already committed.
			if (eventsColPrTransaction.ContainsKey(transaction)) {
				eventsColPrTransaction.Remove(transaction);
			}
			if (eventsAfterCommitPrTransaction.ContainsKey(transaction)) {
				eventsAfterCommitPrTransaction.Remove(transaction);
			}
		}

		[Transactional(TransactionMode.Disabled)]
		public void OnBeforeTransactionCommit(Transaction transaction) {
		}

		[Transactional(TransactionMode.Disabled)]
		public void OnBeforeTransactionRollback(Transaction transaction) {
		}

		[Transactional(TransactionMode.Disabled)]
		public void OnDataObjectCreated(DataObject dataObject) {
			
			// Check if the event should be invoked

			if (IsInstanceEnabled == false || SkipType(dataObject.Type.SourceType))
				return;

			// Invoke the BeforeCreated event

			if (BeforeCreated != null) {
				// Raised with waitForAnswer true so all handlers, including those marshalled to a
				// UI thread, have run before Cancel is read. A handler that throws is reported to
				// Error and does not cancel.
				CancelableAutoChangeEventArgs args = new CancelableAutoChangeEventArgs(ChangeType.Create, dataObject);
				InvokeEvent(BeforeCreated, new object[] { args }, true);

				if (args.Cancel)
					throw new ChangeCanceledException("The creation was canceled on the BeforeCreated event");
			}

			// Invoke the AfterChanges event

			SingleEvent(new AutoChangeEventArgs(ChangeType.Create, dataObject));
		}

		[Transactional(TransactionMode.Disabled)]
		public void OnDataObjectPropertyChanged(DataObject dataObject, string name, Culture culture, object value) {

			// Check if the event should be invoked

			if (IsInstanceEnabled == false || SkipType(dataObject.Type.SourceType))
				return;

			// If there is no old value or the DataObject is being deleted or newly created, quit.

			if (oldValue.ContainsKey(dataObject) == false)
				return;

			// Changes on objects being removed are not reported; the Delete event covers them.
			if (dataObject.IsRemoving || dataObject.State == DataObjectState.Removed)
				return;

			// Old value here is the one captured in OnDataObjectSetProperty for this object.
			if (!newlyCreated.Contains(dataObject))
				SingleEvent(new AutoChangeEventArgs(ChangeType.Change, dataObject, name, oldValue[dataObject], value));
		}

		[Transactional(TransactionMode.Disabled)]
		public void OnDataObjectRemove(DataObject dataObject) {

			// Check if the event should be invoked

			if (IsInstanceEnabled == false || SkipType(dataObject.Type.SourceType))
				return;

			if (BeforeDeleted != null) {
				CancelableAutoChangeEventArgs args = new CancelableAutoChangeEventArgs(ChangeType.Delete, dataObject);
				InvokeEvent(BeforeDeleted, new object[] { args }, true);

				if (args.Cancel)
					throw new ChangeCanceledException(string.Format("The deletion of \"{0}\" was canceled on the BeforeDelete event", dataObject));
			}

			// Invoke the AfterChanges event

			SingleEvent(new AutoChangeEventArgs(ChangeType.Delete, dataObject));
		}

		[Transactional(TransactionMode.Disabled)]
		public void OnDataObjectSetProperty(DataObject dataObject, string name, Culture culture, object value) {

			// We can only deal with changes not newly created or being removed

			if (IsInstanceEnabled == false || newlyCreated.Contains(dataObject) || SkipType(dataObject.Type.SourceType) || 
				 dataObject.IsRemoving || dataObject.State == DataObjectState.Removed)
				return;

			// During creation the object is only recorded as new, so setting its initial values
			// raises no Change events.
			if (dataObject.IsCreating) {
				if (!newlyCreated.Contains(dataObject))
					newlyCreated.Add(dataObject);

				return;
			}

			// Store old value, so we can use it later in the "changed" event

			object theOldValue = dataObject.GetProperty(name, culture);
			// Read before the assignment takes effect, so it is the value being replaced.
			oldValue[dataObject] = theOldValue;

			// Invoke the BeforeChange event
			
			if (BeforeChanged != null && !inBeforeEvent.Contains(dataObject)) {
				// Guard is removed in finally, so even a cancel or exception leaves the object
				// eligible for later BeforeChanged events.
				inBeforeEvent.Add(dataObject);

				try {
					CancelableAutoChangeEventArgs args = new CancelableAutoChangeEventArgs(ChangeType.Change, dataObject, name, theOldValue, value);
					InvokeEvent(BeforeChanged, new object[] { args }, true);

					if (args.Cancel)
						throw new ChangeCanceledException("The change was canceled on the BeforeChanged event");
				} finally {
					inBeforeEvent.Remove(dataObject);
				}
			}

		}

		[Transactional(TransactionMode.Disabled)]
		public void OnDataObjectPropertyContentChanged(DataObject dataObject, string name, Culture culture, object value) {
		}

		[Transactional(TransactionMode.Disabled)]
		public void OnDataObjectGraphDeserialized(DataObject dataObject, Serializer serializer) {
		}

		[Transactional(TransactionMode.Disabled)]
		public void OnDataObjectGetProperty(DataObject dataObject, string name, Culture culture, object value) {
		}

		[Transactional(TransactionMode.Disabled)]
		public void OnDataObjectDeserialized(DataObject dataObject, Serializer serializer) {
		}

		[Transactional(TransactionMode.Disabled)]
		public void OnDataObjectPropertyDeserializationError(DataObject dataObject, Serializer serializer, SerializationInfo info, StreamingContext context,
										  string propertyName, Culture culture, Exception exception) {
		}

		[Transactional(TransactionMode.Disabled)]
		public void OnDataObjectLoad(DataObject dataObject, bool reload) {
		}

		[Transactional(TransactionMode.Disabled)]
		public void OnDataObjectPersisted(DataObject dataObject) {
		}

		[Transactional(TransactionMode.Disabled)]
		public void OnDataObjectPropertyContentChanging(DataObject dataObject, string name, Culture culture, object value) {
		}

		[Transactional(TransactionMode.Disabled)]
		public void OnDataObjectSerializeIdentity(DataObject dataObject, Serializer serializer, SerializationInfo info, StreamingContext context) {
		}

		[Transactional(TransactionMode.Disabled)]
		public void OnDataObjectDeserializing(DataObject dataObject, Serializer serializer, SerializationInfo info, StreamingContext context,
															  Hashtable fields) {
		}

		[Transactional(TransactionMode.Disabled)]
		public void OnDataObjectSerializing(DataObject dataObject, Serializer serializer, SerializationInfo info, StreamingContext context,
															Hashtable fields) {
		}

		[Transactional(TransactionMode.Disabled)]
		public void OnDataObjectBeforeReload(DataObject dataObject, ref bool skipReload) {
		}

		[Transactional(TransactionMode.Disabled)]
		public void OnDataObjectDeserializeIdentity(DataObject dataObject, ref DataObject deserializationResult, Serializer serializer,
																  SerializationInfo info, StreamingContext context) {
		}

		#region Event raising mechanism

		/// <summary>
		/// Raises all events that is empended for transmission.
		/// </summary>

		[Transactional(TransactionMode.Disabled)]
		public virtual void FlushEvents() {

			// Do the event dispatch using backup structures, so new events
			// that might accur can be reported after this dispatch

			List<EventInstance> eventsAfterCommitBackup = new List<EventInstance>(EventsAfterCommit);
			// The snapshot is taken and the live queue cleared before dispatch, so invocations
			// queued by handlers wait for the next pass.
			EventsAfterCommit.Clear();

			// This is a copy, and the live collection is cleared before dispatch, so change events
			// added by handlers during dispatch are kept for the next pass.
			ChangeEventArgsCollection eventsColBackup = new ChangeEventArgsCollection(EventsCol);
			EventsCol.Clear();

			// If any events has been spooled since last transmission,
			// do the actual event transmission.

			if (eventsColBackup.Count > 0 || eventsAfterCommitBackup.Count > 0) {
				// Set only when there is something to send; cleared in finally.
				isFlushingEvents = true;

				bool hasRaisedSecondaryEvent = false;

				// Dispatch runs under its own transaction controller, so data changes made by
				// handlers commit together or roll back if dispatch fails.
				TransactionController controller = Session.CreateTransactionController();

				try {
				
					// Raise all the change events, that can be spooled
					
					if (AfterChanges != null) {

						// Conveniently remove events on deleted objects
									
						for (int i = eventsColBackup.Count - 1; i >= 0; i--) {
							// Walks backwards so RemoveAt does not shift unvisited entries. Events
							// on null or removed objects are dropped unless they are the deletion;
							// for [Create A, Change A, Delete A] with A removed, only Delete A is
							// sent.
							if (eventsColBackup[i].DataObject == null || eventsColBackup[i].DataObject.State == DataObjectState.Removed) {
								if (eventsColBackup[i].ChangeType != ChangeType.Delete) {
									eventsColBackup.RemoveAt(i);
									continue;
								}
							}
							if (eventsColBackup[i].DataObject.State != DataObjectState.Removed) {
								// Live objects get their version refreshed before handlers see
								// them.
								eventsColBackup[i].UpdateVersionID();
							}
						}

						if (eventsColBackup.Count > 0) {

							// Handlers receive a copy, because the backup is cleared in finally.
							InvokeEvent(AfterChanges, new object[] { 
								new BatchEventsArgs(new ChangeEventArgsCollection(eventsColBackup), Session) }, false);
							
							hasRaisedSecondaryEvent = true;
						}
					}

					// Raise all the events in the eventsAfterCommit queue

					foreach (var instance in eventsAfterCommitBackup) {
						// Deferred handlers run after the batched change events, in queue order.
						InvokeEvent(instance.Handler, instance.Parameters, false);

						hasRaisedSecondaryEvent = true;
					}

					controller.Commit();
				}
				catch (Exception) {
					// Rollback then rethrow; the finally still resets the flushing flag and the
					// new-object list.
					controller.Rollback();
					
					throw;
				}
				finally {
					eventsColBackup.Clear();
					newlyCreated.Clear();
					isFlushingEvents = false;
				}

				// Repeats while the previous pass raised something, picking up events that
				// handlers queued during dispatch; it stops after a pass with nothing to send.
				if (hasRaisedSecondaryEvent) {
					FlushEvents();
				}
			}
		}

		#endregion

		#region Helper routiner

		/// <summary>
		/// Calls each subscriber separately so one failure does not stop the rest. A Control target
		/// that needs marshalling is called through Invoke when waitForAnswer is true, otherwise
		/// through BeginInvoke, whose exceptions surface on the control's thread rather than here.
		/// Other exceptions go to Error, unwrapped from the TargetInvocationException that
		/// DynamicInvoke adds.
		/// </summary>
		void InvokeEvent(Delegate eventHandler, object[] parameters, bool waitForAnswer) {
			if (eventHandler == null)
				return;

			foreach (Delegate del in eventHandler.GetInvocationList()) {
				Control control = del.Target as Control;

				try {
					if (control != null && control.InvokeRequired) {
						if (waitForAnswer)
							control.Invoke(del, parameters);
						else
							control.BeginInvoke(del, parameters);
						continue;
					}
					del.DynamicInvoke(parameters);
				} catch(Exception ex) {
					if (Error != null)
						Error(this, new ExceptionEventArgs(ex.InnerException ?? ex, string.Format("Invocation of {0} on {1} failed ({2}).", del.Method.Name, del.Target, eventHandler)));
				}
			}
		}

		#endregion

		#region Event Raising enablers

		/// <summary>
		/// Inside a transaction the event is queued for the outermost commit; otherwise it is sent
		/// at once to AfterChanges as a one-item batch.
		/// </summary>
		[Transactional(TransactionMode.Disabled)]
		protected virtual void SingleEvent(ChangeEventArgs e) {

			// Skip events on objects being removed, unless it is the deletion itself.

			if (e.DataObject.IsRemoving && e.ChangeType != ChangeType.Delete) return;

			// Queueing goes through EventsCol, so the event lands in the current transaction's
			// queue when one exists.
			if (Session.Transaction != null) {
				EventsCol.Add(e);
				return;
			}

			var args = new ChangeEventArgsCollection { e };

			InvokeEvent(AfterChanges, new object[] { new BatchEventsArgs(args, Session) }, false);
		}

		/// <summary>
		/// Check if the current type should skip event
		/// execution.
		/// </summary>
		/// <param name="type">Type to check.</param>
		public static bool SkipType(Type type) {
			// Matches the listed types and any subclass of them, so skipping a base type also
			// skips derived entities.
			Type[] skipTypes = SkipTypes.ToArray();

			foreach (Type t in skipTypes) {
				if (type == t || type.IsSubclassOf(t))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Check if this event service is enabled to raise events.
		/// </summary>
		public static bool IsEnabled {
			get {
				// The events are static, so a single subscriber anywhere enables every service
				// instance; listeners in the custom registry do not count.
				return (BeforeChanged != null || BeforeCreated != null || BeforeDeleted != null || AfterChanges != null);
			}
		}

		[Transactional(TransactionMode.Disabled)]
		public bool IsInstanceEnabled {
			get {
				// Instance Disabled turns off only this service, even when subscribers exist.
				return IsEnabled && disabled == false;
			}
		}
		#endregion

		#region All the events that are exposed to the outside world

		public static event ExceptionEventHandler Error;

		/// <summary>
		/// Called before an object is created.
		/// </summary>
		public static event CancelableChangeEventHandler BeforeCreated;

		/// <summary>
		/// Called before a change is about to be made.
		/// </summary>
		public static event CancelableChangeEventHandler BeforeChanged;

		/// <summary>
		/// Called before an object is deleted.
		/// </summary>
		public static event CancelableChangeEventHandler BeforeDeleted;

		/// <summary>
		/// Receives batches, either one flush's worth of queued changes or a single change raised
		/// outside a transaction.
		/// </summary>
		public static event BatchEventsHandler AfterChanges;
		#endregion

		#region Created/Changed/Deleted events - Deprecated

		/// <summary>
		/// Unlike the data-object callbacks, these bypass the enabled and skip-type checks and go
		/// straight to SingleEvent.
		/// </summary>
		[Transactional(TransactionMode.Disabled)]
		public void CreatedEvent(DataObject obj) {
			SingleEvent(new ChangeEventArgs(ChangeType.Create, obj));
		}

		[Transactional(TransactionMode.Disabled)]
		public void ChangedEvent(DataObject obj) {
			SingleEvent(new ChangeEventArgs(ChangeType.Change, obj));
		}

		[Transactional(TransactionMode.Disabled)]
		public void DeletedEvent(DataObject obj) {
			SingleEvent(new ChangeEventArgs(ChangeType.Delete, obj));
		}

		#endregion

		#region Custom event raiser

		/// <summary>
		/// Static registry shared by all instances; registeredEvents counts listeners across all
		/// names.
		/// </summary>
		private static readonly Dictionary<string, List<EventListener>> registeredEventListeners = new Dictionary<string, List<EventListener>>();
		private static int registeredEvents;

		public static Dictionary<string, List<EventListener>> RegisteredEventListeners { get { return registeredEventListeners; } }
		public static int RegisteredEvents { get { return registeredEvents; } }


		public static List<EventListener> GetEventListeners(string eventName) {
			// Asking for an unknown name adds an empty list, so reads also grow the registry.
			lock (registeredEventListeners) {
				if (!registeredEventListeners.ContainsKey(eventName)) {
					registeredEventListeners.Add(eventName, new List<EventListener>());
				}

				return registeredEventListeners[eventName];
			}
		}

		public static void RegisterEventListener(string eventName, Delegate handler, bool invokeAfterCommit) {
			// The same lock is taken again inside GetEventListeners; .NET monitors are reentrant,
			// so this does not block.
			lock (registeredEventListeners) {
				List<EventListener> listeners = GetEventListeners(eventName);

				EventListener el = new EventListener(handler, invokeAfterCommit);
				// Contains uses EventListener.Equals, so registering an equal delegate with the
				// same flag again is ignored and the count stays correct.
				if (!listeners.Contains(el)) {
					listeners.Add(el);
					registeredEvents++;
				}
			}
		}

		public static void UnregisterEventListener(string eventName, Delegate handler, bool invokeAfterCommit) {
			lock (registeredEventListeners) {
				List<EventListener> listeners = GetEventListeners(eventName);

				EventListener el = new EventListener(handler, invokeAfterCommit);
				// Removal needs the same flag used at registration, since the flag is part of
				// equality.
				if (listeners.Contains(el)) {
					listeners.Remove(el);
					registeredEvents--;
				}
			}
		}

		/// <summary>
		/// Listeners run in registration order. Immediate ones are called through DynamicInvoke
		/// without marshalling, and their exceptions propagate to the caller instead of going to
		/// Error.
		/// </summary>
		public virtual void RaiseEvent(string eventName, params object[] parameters) {
			List<EventListener> listeners = GetEventListeners(eventName);

			foreach (var listener in listeners) {
				if (listener.InvokeAfterCommit) {
					FireEventAfterCommit(listener.Handler, parameters);
				}
				else {
					listener.Handler.DynamicInvoke(parameters);
				} 
			}
		}

		public virtual void FireEventAfterCommit(Delegate handler, params object[] parameters) {
			// Within a transaction the call is queued on the current transaction's queue and runs
			// in FlushEvents after the outermost commit; without one it runs at once.
			if (Session.Transaction != null) {
				EventsAfterCommit.Add(new EventInstance(handler, parameters));
			}
			else {
				handler.DynamicInvoke(parameters);
			}
		}

		#endregion
	}
}
