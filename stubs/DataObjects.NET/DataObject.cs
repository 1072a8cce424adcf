// Part of the stand-in for DataObjects.NET: DataObject, the base of every persistent class. It keeps the
// object's field values, calls the creation/change/removal hooks and tells the session's watcher services.
using System;
using System.Collections.Generic;
using System.Reflection;
using DataObjects.NET.Attributes;
using DataObjects.NET.Security;
using DataObjects.NET.ObjectModel;

namespace DataObjects.NET
{
	/// <summary>What every persistent object (and persistent interface) offers.</summary>
	public interface IDataObject
	{
		long ID { get; }
		int VersionID { get; }
		ObjectModel.Type Type { get; }
		Session Session { get; }
		Domain Domain { get; }
		DataObjectState State { get; }
		bool IsCreating { get; }
		bool IsRemoving { get; }
		object GetProperty(string name);
		object GetProperty(string name, Culture culture);
		void SetProperty(string name, object value);
		void SetProperty(string name, Culture culture, object value);
		void Remove();
	}

	/// <summary>Base of all persistent classes; they are abstract, the domain makes the concrete subclass.</summary>
	[Serializable]
	public abstract class DataObject : IDataObject
	{
		[NonSerialized] private Session session;
		[NonSerialized] private ObjectModel.Type type;
		[NonSerialized] private AccessControlList permissions;
		private long id;
		private int versionId;
		private DataObjectState state;
		private bool isCreating;
		private bool isRemoving;
		private bool discarded;
		internal Dictionary<string, object> values = new Dictionary<string, object>();

		protected DataObject() { }

		internal void Attach(Session session, ObjectModel.Type type, long id, DataObjectState state)
		{
			this.session = session;
			this.type = type;
			this.id = id;
			this.state = state;
		}

		public long ID { get { return id; } }
		public int VersionID { get { return versionId; } }
		/// <summary>An object whose creation was rolled back reads as Created (never stored), though it is gone.</summary>
		public DataObjectState State { get { return discarded ? DataObjectState.Created : state; } }
		public Session Session { get { return session; } }
		public Domain Domain { get { return session == null ? null : session.Domain; } }
		public ObjectModel.Type Type { get { return type; } }
		public bool IsCreating { get { return isCreating; } }
		public bool IsRemoving { get { return isRemoving; } }

		internal DataObjectState StoredState { get { return state; } }
		internal void SetState(DataObjectState value) { state = value; }
		internal void Discard() { state = DataObjectState.Removed; discarded = true; }
		internal void SetCreating(bool value) { isCreating = value; }
		internal int Version { get { return versionId; } set { versionId = value; } }

		#region Field access

		public object GetProperty(string name)
		{
			int dot = name.IndexOf('.');
			if (dot > 0)
				return GetPath(GetProperty(name.Substring(0, dot)), name.Substring(dot + 1));
			Field field = type.Fields[name];
			if (field == null)
			{
				// a property that isn't stored (e.g. a computed one) is read from the object itself
				PropertyInfo p = type.SourceType.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (p != null && p.GetIndexParameters().Length == 0) return p.GetValue(this, null);
				FieldOf(name);
			}
			if (field.Translatable)
				return GetProperty(name, session.Culture);
			object value = GetValue(field, null);
			foreach (IDataObjectEventWatcher w in session.ObjectWatchers)
				w.OnDataObjectGetProperty(this, field.Name, null, value);
			return value;
		}

		public object GetProperty(string name, Culture culture)
		{
			Field field = FieldOf(name);
			if (!field.Translatable) return GetProperty(name);
			object value = GetValue(field, culture ?? session.Culture);
			foreach (IDataObjectEventWatcher w in session.ObjectWatchers)
				w.OnDataObjectGetProperty(this, field.Name, culture, value);
			return value;
		}

		public void SetProperty(string name, object value)
		{
			int dot = name.IndexOf('.');
			if (dot > 0)
			{
				string head = name.Substring(0, dot);
				object holder = GetProperty(head);
				SetPath(ref holder, name.Substring(dot + 1), value);
				SetProperty(head, holder);
				return;
			}
			Field field = FieldOf(name);
			SetValue(field, field.Translatable ? session.Culture : null, value);
		}

		public void SetProperty(string name, Culture culture, object value)
		{
			Field field = FieldOf(name);
			SetValue(field, field.Translatable ? (culture ?? session.Culture) : null, value);
		}

		private Field FieldOf(string name)
		{
			Field field = type.Fields[name];
			if (field == null)
				throw new ArgumentException("Type " + type.Name + " has no persistent field '" + name + "'.", "name");
			return field;
		}

		internal static string Key(Field field, Culture culture)
		{
			return culture == null || !field.Translatable ? field.Name : field.Name + "@" + culture.Name;
		}

		/// <summary>The stored value of a field, references resolved and value types never null.</summary>
		internal object GetValue(Field field, Culture culture)
		{
			if (field.IsCollection || field.IsValueTypeCollection)
				return GetCollection(field);
			string key = Key(field, culture);
			object value;
			if (values.TryGetValue(key, out value) && value != null)
			{
				object decoded = Persistence.Decode(value, session);
				if (!ReferenceEquals(decoded, value) && !(value is ObjRef)) values[key] = decoded;
				value = decoded;
			}
			if (value is DataObject && ((DataObject)value).StoredState == DataObjectState.Removed) value = null;
			// a [Nullable] plain value field keeps null; a string field without [Nullable] is never null
			if (value == null && field.SourceType == typeof(string)) return field.Nullable ? null : string.Empty;
			return value == null && field.Nullable ? null : Coerce(value, field.SourceType);
		}

		internal object GetCollection(Field field)
		{
			object value;
			if (values.TryGetValue(field.Name, out value) && (value is DataObjectCollection || value is ValueTypeCollection))
				return value;
			object collection;
			if (field.IsValueTypeCollection)
			{
				ValueTypeCollection vc = new ValueTypeCollection();
				vc.Attach(this, field);
				if (value is object[]) vc.Load((object[])value);
				collection = vc;
			}
			else
			{
				System.Type ctype = ProxyBuilder.GetProxyType(field.SourceType, null);
				DataObjectCollection c = (DataObjectCollection)Activator.CreateInstance(ctype,
					BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { field.ItemType }, null);
				c.Attach(this, field);
				if (value is IdList) c.Load(((IdList)value).Ids);
				collection = c;
			}
			values[field.Name] = collection;
			return collection;
		}

		/// <summary>Used by the generated getters: a stored null reads as the type's default.</summary>
		internal static T ValueOrDefault<T>(object value)
		{
			return value == null ? default(T) : (T)value;
		}

		internal static object Coerce(object value, System.Type target)
		{
			System.Type underlying = Nullable.GetUnderlyingType(target);
			if (value == null)
				return target.IsValueType && underlying == null ? Activator.CreateInstance(target) : null;
			System.Type t = underlying ?? target;
			if (t.IsInstanceOfType(value)) return value;
			try
			{
				if (t.IsEnum) return Enum.ToObject(t, Convert.ToInt64(value));
				if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(t)) return Convert.ChangeType(value, t);
			}
			catch (Exception) { }
			return value;
		}

		private static object GetPath(object holder, string path)
		{
			foreach (string part in path.Split('.'))
			{
				if (holder == null) return null;
				if (holder is DataObject) { holder = ((DataObject)holder).GetProperty(part); continue; }
				System.Type t = holder.GetType();
				FieldInfo fi = t.GetField(part, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (fi != null) { holder = fi.GetValue(holder); continue; }
				PropertyInfo pi = t.GetProperty(part, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (pi == null) throw new ArgumentException("No member '" + part + "' in " + t.Name);
				holder = pi.GetValue(holder, null);
			}
			return holder;
		}

		private static void SetPath(ref object holder, string path, object value)
		{
			int dot = path.IndexOf('.');
			string part = dot < 0 ? path : path.Substring(0, dot);
			System.Type t = holder.GetType();
			FieldInfo fi = t.GetField(part, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (dot < 0)
			{
				if (fi != null) fi.SetValue(holder, Coerce(value, fi.FieldType));
				else t.GetProperty(part, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(holder, value, null);
				return;
			}
			object inner = fi.GetValue(holder);
			SetPath(ref inner, path.Substring(dot + 1), value);
			fi.SetValue(holder, inner);
		}

		internal void SetValue(Field field, Culture culture, object value)
		{
			if (field.IsCollection || field.IsValueTypeCollection)
			{
				SetCollection(field, value as System.Collections.IEnumerable);
				return;
			}
			if (state == DataObjectState.Removed)
				throw new InvalidOperationException("Object " + id + " is removed.");
			if (value != null || !field.Nullable) value = Coerce(value, field.SourceType);
			if (value == null && field.SourceType == typeof(string) && !field.Nullable) value = string.Empty;
			session.InTransaction(() =>
			{
				object old = GetValue(field, culture);
				if (old is DataObject || value is DataObject ? ReferenceEquals(old, value) : Equals(old, value))
					return;
				OnSetProperty(field.Name, culture, value);
				foreach (IDataObjectEventWatcher w in session.ObjectWatchers)
					w.OnDataObjectSetProperty(this, field.Name, culture, value);
				string key = Key(field, culture);
				object raw;
				bool had = values.TryGetValue(key, out raw);
				values[key] = value;
				session.Undo(() => { if (had) values[key] = raw; else values.Remove(key); });
				Touch();
				if (field.IsReference)
				{
					DataObject oldRef = old as DataObject;
					DataObject newRef = value as DataObject;
					if (oldRef != null)
					{
						oldRef.OnDereference(this, field.Name, culture);
						foreach (DataObjectCollection c in oldRef.PairedCollections(this, field.Name))
							c.RemoveInternal(this, true);
					}
					if (newRef != null)
					{
						newRef.OnReference(this, field.Name, culture);
						foreach (DataObjectCollection c in newRef.PairedCollections(this, field.Name))
							c.AddInternal(this, true);
					}
				}
				OnPropertyChanged(field.Name, culture, value);
				foreach (IDataObjectEventWatcher w in session.ObjectWatchers)
					w.OnDataObjectPropertyChanged(this, field.Name, culture, value);
			});
		}

		/// <summary>Setting a collection field makes its content equal to the given items.</summary>
		private void SetCollection(Field field, System.Collections.IEnumerable items)
		{
			object target = GetCollection(field);
			if (ReferenceEquals(target, items)) return;
			List<object> list = new List<object>();
			if (items != null)
				foreach (object item in items) list.Add(item is ValueTypeCollectionEntry ? ((ValueTypeCollectionEntry)item).Value : item);
			session.InTransaction(() =>
			{
				if (target is ValueTypeCollection)
				{
					ValueTypeCollection vc = (ValueTypeCollection)target;
					vc.Clear();
					vc.AddRange(list.ToArray());
					return;
				}
				DataObjectCollection c = (DataObjectCollection)target;
				foreach (DataObject old in c.ToArray())
					if (!list.Contains(old)) c.Remove(old);
				foreach (object item in list)
					if (item is DataObject) c.Add((DataObject)item);
			});
		}

		/// <summary>Collections of this object that are the other side of the field 'name' of 'referer'.</summary>
		internal IEnumerable<DataObjectCollection> PairedCollections(DataObject referer, string name)
		{
			List<DataObjectCollection> result = new List<DataObjectCollection>();
			foreach (Field f in type.Fields)
				if (f.IsCollection && f.PairToName != null && string.Equals(f.PairToName, name, StringComparison.OrdinalIgnoreCase)
					&& f.PairToType.IsAssignableFrom(referer.type.SourceType))
					result.Add((DataObjectCollection)GetCollection(f));
			return result;
		}

		/// <summary>Records a change: new version, and the object is written at the outermost commit.</summary>
		internal void Touch()
		{
			int oldVersion = versionId;
			DataObjectState oldState = state;
			versionId++;
			if (state == DataObjectState.Persisted) state = DataObjectState.Modified;
			session.Undo(() => { versionId = oldVersion; state = oldState; });
			session.MarkDirty(this);
		}

		internal void RaiseContentChanged(Field field, object item)
		{
			OnPropertyContentChanged(field.Name, null, item);
			foreach (IDataObjectEventWatcher w in session.ObjectWatchers)
				w.OnDataObjectPropertyContentChanged(this, field.Name, null, item);
		}

		internal void RaiseContentChanging(Field field, object item)
		{
			foreach (IDataObjectEventWatcher w in session.ObjectWatchers)
				w.OnDataObjectPropertyContentChanging(this, field.Name, null, item);
		}

		internal void CallReference(DataObject referer, string name, bool reference)
		{
			if (reference) OnReference(referer, name, null);
			else OnDereference(referer, name, null);
		}

		#endregion

		#region Lifecycle

		internal void CallOnCreate(object[] args)
		{
			if (args == null || args.Length == 0) { OnCreate(); return; }
			MethodInfo method = FindOnCreate(GetType(), args);
			if (method == null)
				throw new MissingMethodException(type.SourceType.FullName + " has no OnCreate method for the given " + args.Length + " argument(s).");
			try
			{
				method.Invoke(this, args);
			}
			catch (TargetInvocationException e)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}

		/// <summary>The OnCreate overload whose parameters fit the arguments' runtime types best.</summary>
		internal static MethodInfo FindOnCreate(System.Type type, object[] args)
		{
			MethodInfo best = null;
			ParameterInfo[] bestParams = null;
			for (System.Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != "OnCreate" || m.ReturnType != typeof(void)) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length != args.Length) continue;
					bool fits = true;
					for (int i = 0; i < ps.Length && fits; i++)
					{
						System.Type pt = ps[i].ParameterType;
						if (args[i] == null) fits = !pt.IsValueType || Nullable.GetUnderlyingType(pt) != null;
						else fits = pt.IsInstanceOfType(args[i]) || (Nullable.GetUnderlyingType(pt) ?? typeof(void)).IsInstanceOfType(args[i]);
					}
					if (!fits) continue;
					if (best == null || MoreSpecific(ps, bestParams))
					{
						// an override found lower down already stands for the same slot
						if (best != null && m.GetBaseDefinition() == best.GetBaseDefinition()) continue;
						best = m;
						bestParams = ps;
					}
				}
			}
			return best;
		}

		private static bool MoreSpecific(ParameterInfo[] a, ParameterInfo[] b)
		{
			bool better = false;
			for (int i = 0; i < a.Length; i++)
			{
				System.Type ta = a[i].ParameterType, tb = b[i].ParameterType;
				if (ta == tb) continue;
				if (tb.IsAssignableFrom(ta)) better = true;
				else if (ta.IsAssignableFrom(tb)) return false;
			}
			return better;
		}

		internal void CallOnCreated() { OnCreated(); }
		internal void CallOnLoad(bool reload) { OnLoad(reload); }

		public void Remove()
		{
			if (state == DataObjectState.Removed || isRemoving) return;
			session.InTransaction(() =>
			{
				isRemoving = true;
				session.Undo(() => isRemoving = false);
				try
				{
					OnRemove();
					foreach (IDataObjectEventWatcher w in session.ObjectWatchers)
						w.OnDataObjectRemove(this);
					// contained items go with their owner
					foreach (Field f in type.Fields)
						if (f.IsCollection && f.Contained)
							foreach (DataObject item in ((DataObjectCollection)GetCollection(f)).ToArray())
								item.Remove();
					// own references are cleared, which keeps paired collections and reference counts right
					foreach (Field f in type.Fields)
						if (f.IsReference && !f.Translatable && GetValue(f, null) != null)
							SetValue(f, null, null);
					foreach (Field f in type.Fields)
						if (f.IsCollection && f.PairToName != null)
							foreach (DataObject item in ((DataObjectCollection)GetCollection(f)).ToArray())
								((DataObjectCollection)GetCollection(f)).Remove(item);
					// references to this object are cleared
					session.ClearReferencesTo(this);
				}
				finally
				{
					isRemoving = false;
				}
				session.Unregister(this);
			});
		}

		/// <summary>
		/// The body is empty in this stub, so changes reach the store only at the session's
		/// outermost commit. In DataObjects.NET, Persist writes the object's pending changes to the
		/// database right away.
		/// </summary>
		public void Persist()
		{
		}

		#endregion

		#region Hooks

		protected virtual void OnCreate() { }
		protected virtual void OnCreated() { }
		protected virtual void OnLoad(bool reload) { }
		protected virtual void OnRemove() { }
		protected virtual void OnSetProperty(string name, Culture culture, object value) { }
		protected virtual void OnPropertyChanged(string name, Culture culture, object value) { }
		protected virtual void OnPropertyContentChanged(string name, Culture culture, object value) { }
		protected virtual void OnReference(DataObject referer, string propertyName, Culture culture) { }
		protected virtual void OnDereference(DataObject referer, string propertyName, Culture culture) { }

		#endregion

		#region Security (permissive)

		public AccessControlList Permissions
		{
			get { return permissions ?? (permissions = new AccessControlList()); }
		}

		public virtual DataObject SecurityParent { get { return null; } }

		public virtual QueryResult SecurityChildren { get { return new QueryResult(session); } }

		public void Demand(IPermission permission)
		{
			if (!IsAllowed(permission))
				throw new System.Security.SecurityException("Permission " + permission + " is denied on " + type.Name + " " + id + ".");
		}

		public bool IsAllowed(IPermission permission)
		{
			if (session == null || !session.IsSecurityEnabled) return true;
			User user = session.User;
			for (DataObject o = this; o != null; o = o.SecurityParent)
				if (o.permissions != null && o.permissions.IsDenied(user, permission)) return false;
			return true;
		}

		protected IDisposable CreateSecurityDisabler()
		{
			return session.CreateSecurityDisabler();
		}

		#endregion

		public override string ToString()
		{
			return (type != null ? type.Name : GetType().Name) + " " + id;
		}
	}

	/// <summary>Serialized reference to a persistent object.</summary>
	[Serializable]
	internal sealed class ObjRef
	{
		public long Id;
		public ObjRef(long id) { Id = id; }
	}
}
