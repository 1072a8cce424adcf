// Part of the stand-in for DataObjects.NET: Domain, the registered persistent types and services, cultures,
// system objects, and the store of all objects, loaded from the database at Build and written back at each
// outermost commit of a session.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using DataObjects.NET.ObjectModel;
using DataObjects.NET.Security;

namespace DataObjects.NET
{
	public delegate void SessionEventHandler(object sender, SessionEventArgs e);

	public class SessionEventArgs : EventArgs
	{
		public SessionEventArgs(Session session) { Session = session; }
		public Session Session { get; private set; }
		public Domain Domain { get { return Session.Domain; } }
	}

	public class DomainConstructionException : Exception
	{
		public DomainConstructionException(string message, Exception inner) : base(message, inner) { }
		public Exception InnermostException
		{
			get { Exception e = this; while (e.InnerException != null) e = e.InnerException; return e; }
		}
	}

	public class Domain
	{
		private static readonly List<Domain> domains = new List<Domain>();

		internal sealed class Record
		{
			public string TypeName;
			public int Version;
			public Dictionary<string, object> Values;
		}

		private readonly Dictionary<long, Record> records = new Dictionary<long, Record>();
		private readonly List<System.Type> serviceTypes = new List<System.Type>();
		private readonly List<Session> sessions = new List<Session>();
		private readonly Persistence persistence;
		private long nextId = 1;
		private bool built;

		public Domain(string connectionUrl, string productKey)
		{
			ConnectionUrl = connectionUrl;
			Types = new TypeCollection();
			Types.Root = new ObjectModel.Type(this, typeof(DataObject));
			Cultures = new CultureCollection();
			SystemObjectNames = new SystemObjectNames();
			Utils = new OqlUtils();
			Guid = Guid.NewGuid();
			persistence = Persistence.Create(connectionUrl);
			foreach (System.Type t in new[] { typeof(Principal), typeof(User), typeof(StdUser), typeof(Role), typeof(SecurityRoot) })
				RegisterType(t);
			RegisterService(typeof(Services.ReferenceSearchService));
		}

		public static Domain[] AvailableDomains { get { lock (domains) return domains.ToArray(); } }

		public string ConnectionUrl { get; private set; }
		public DomainSecurityMode SecurityMode { get; set; }
		public SessionSecurityOptions SessionSecurityOptions { get; set; }
		public string IdentifierPrefix { get; set; }
		public bool ThreadedBuildExecution { get; set; }
		public DomainDatabaseOptions DatabaseOptions { get; set; }
		public bool TransactionalUpdate { get; set; }
		public string ProxyAssemblyCacheFolder { get; set; }
		public string DebugInfoOutputFolder { get; set; }
		public Guid Guid { get; set; }
		public TypeCollection Types { get; private set; }
		public CultureCollection Cultures { get; private set; }
		public SystemObjectNames SystemObjectNames { get; private set; }
		public OqlUtils Utils { get; private set; }
		public bool IsBuilt { get { return built; } }

		public event SessionEventHandler InitializeSystemObjects;

		internal List<System.Type> ServiceTypes { get { return serviceTypes; } }
		/// <summary>A copy of the stored records, safe to walk while other sessions commit.</summary>
		internal List<KeyValuePair<long, Record>> Records { get { lock (records) return records.ToList(); } }

		#region Registration

		public void RegisterCulture(Culture culture)
		{
			Cultures.Add(culture);
		}

		/// <summary>Registers the persistent classes and interfaces of the namespace (and those below it).</summary>
		public void RegisterTypes(string namespacePrefix)
		{
			foreach (System.Type t in TypesIn(namespacePrefix))
				if (t.IsClass && typeof(DataObject).IsAssignableFrom(t) || t.IsInterface && typeof(IDataObject).IsAssignableFrom(t) && t != typeof(IDataObject))
					RegisterType(t);
		}

		/// <summary>Registers the services of the namespace (and those below it).</summary>
		public void RegisterServices(string namespacePrefix)
		{
			foreach (System.Type t in TypesIn(namespacePrefix))
				if (t.IsClass && (typeof(DataService).IsAssignableFrom(t) || typeof(RuntimeService).IsAssignableFrom(t)))
					RegisterService(t);
		}

		private static IEnumerable<System.Type> TypesIn(string prefix)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (a.IsDynamic) continue;
				System.Type[] types;
				try { types = a.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
				foreach (System.Type t in types)
					if (t.Namespace != null && (t.Namespace == prefix || t.Namespace.StartsWith(prefix + ".")) && !t.IsGenericTypeDefinition)
						yield return t;
			}
		}

		public void RegisterType(System.Type type)
		{
			if (Types[type] != null) return;
			if (type.IsClass && type.BaseType != null && type.BaseType != typeof(DataObject) && typeof(DataObject).IsAssignableFrom(type.BaseType))
				RegisterType(type.BaseType);
			Types.Add(new ObjectModel.Type(this, type));
		}

		public void RegisterService(System.Type type)
		{
			if (!serviceTypes.Contains(type)) serviceTypes.Add(type);
		}

		#endregion

		#region Build and sessions

		/// <summary>
		/// This stub ignores the mode argument and only loads the stored records. In
		/// DataObjects.NET, DomainUpdateMode decides whether Build creates, upgrades or leaves the
		/// database schema as it is.
		/// </summary>
		public void Build(DomainUpdateMode mode)
		{
			if (built) return;
			if (Cultures.DefaultCulture == null)
				RegisterCulture(new Culture("en", "English", CultureInfo.GetCultureInfo("en-US")) { Default = true });
			persistence.Load(records);
			if (records.Count > 0) nextId = records.Keys.Max() + 1;
			built = true;
			lock (domains) domains.Add(this);
			using (Session session = new Session(this, null))
			{
				sessions.Add(session);
				session.Start(0);
				TransactionController controller = session.CreateTransactionController();
				try
				{
					if (session.SystemObjects.SecurityRoot == null) session.CreateObject(typeof(SecurityRoot));
					if (session.SystemObjects.AdministratorsRole == null) session.CreateObject(typeof(Role), SystemObjectNames.AdministratorsRoleName);
					if (InitializeSystemObjects != null) InitializeSystemObjects(this, new SessionEventArgs(session));
					controller.Commit();
				}
				catch (Exception)
				{
					controller.Rollback();
					throw;
				}
			}
		}

		public Session CreateSession()
		{
			CheckBuilt();
			Session session = new Session(this, null);
			lock (sessions) sessions.Add(session);
			session.Start(0);
			return session;
		}

		public Session CreateSession(string userName, string password)
		{
			CheckBuilt();
			Session session = new Session(this, null);
			lock (sessions) sessions.Add(session);
			User user = session.SystemObjects.FindUser(userName);
			if (user == null || !user.CheckPassword(password))
			{
				session.Dispose();
				throw new System.Security.SecurityException("Unknown user or wrong password: " + userName);
			}
			session.Start(user.ID);
			return session;
		}

		private void CheckBuilt()
		{
			if (!built) throw new InvalidOperationException("The domain is not built.");
		}

		internal void SessionClosed(Session session)
		{
			lock (sessions) sessions.Remove(session);
		}

		#endregion

		#region Store

		internal long NewId()
		{
			lock (records) return nextId++;
		}

		internal Record GetRecord(long id)
		{
			Record r;
			lock (records) return records.TryGetValue(id, out r) ? r : null;
		}

		/// <summary>Takes the changed objects of a session's outermost commit into the store and the database.</summary>
		internal void Store(Session from, List<DataObject> changed)
		{
			Dictionary<long, Record> written = new Dictionary<long, Record>();
			foreach (DataObject o in changed)
			{
				if (o.StoredState == DataObjectState.Removed)
				{
					if (GetRecord(o.ID) != null || persistence.Exists) written[o.ID] = null;
				}
				else
					written[o.ID] = new Record { TypeName = o.Type.SourceType.FullName, Version = o.VersionID, Values = Persistence.Encode(o.values) };
			}
			persistence.Write(written);
			lock (records)
				foreach (KeyValuePair<long, Record> w in written)
				{
					if (w.Value == null) records.Remove(w.Key);
					else records[w.Key] = w.Value;
				}
			Session[] others;
			lock (sessions) others = sessions.Where(s => s != from && !s.IsDisposed).ToArray();
			foreach (Session s in others)
				foreach (KeyValuePair<long, Record> w in written)
					s.Refresh(w.Key, w.Value);
		}

		#endregion
	}

	/// <summary>The object under the permissions that hold for the whole domain.</summary>
	public abstract class SecurityRoot : DataObject
	{
	}

	/// <summary>Names of the users and roles every domain has.</summary>
	public class SystemObjectNames
	{
		public string AdministratorUserName { get { return "Administrator"; } }
		public string AnonymousUserName { get { return "Anonymous"; } }
		public string AdministratorsRoleName { get { return "Administrators"; } }
		public string UsersRoleName { get { return "Users"; } }
	}

	/// <summary>The users, roles and security root of a domain, found by name in a session.</summary>
	public class SystemObjects
	{
		private readonly Session session;

		internal SystemObjects(Session session) { this.session = session; }

		private Principal Find(System.Type type, string name)
		{
			foreach (DataObject o in session.AllObjects(type))
				if (string.Equals(((Principal)o).Name, name, StringComparison.OrdinalIgnoreCase)) return (Principal)o;
			return null;
		}

		internal User FindUser(string name) { return (User)Find(typeof(User), name); }

		public User AdministratorUser { get { return FindUser(session.Domain.SystemObjectNames.AdministratorUserName); } }
		public User AnonymousUser { get { return FindUser(session.Domain.SystemObjectNames.AnonymousUserName); } }
		public Role AdministratorsRole { get { return (Role)Find(typeof(Role), session.Domain.SystemObjectNames.AdministratorsRoleName); } }
		public Role UsersRole { get { return (Role)Find(typeof(Role), session.Domain.SystemObjectNames.UsersRoleName); } }
		public DataObject SecurityRoot { get { return session.AllObjects(typeof(SecurityRoot)).FirstOrDefault(); } }

		/// <summary>The objects are looked up on each access, so there is nothing to drop.</summary>
		public void InvalidateCachedSystemObjects() { }
	}

	/// <summary>A culture that translatable fields keep values for.</summary>
	public class Culture
	{
		public Culture(string name, string title, CultureInfo info)
		{
			Name = name;
			Title = title;
			Info = info;
		}

		public string Name { get; private set; }
		public string Title { get; private set; }
		public CultureInfo Info { get; private set; }
		public bool Default { get; set; }
		public override string ToString() { return Name; }
	}

	public class CultureCollection : IEnumerable<Culture>
	{
		private readonly List<Culture> list = new List<Culture>();

		internal void Add(Culture culture)
		{
			list.RemoveAll(c => c.Name == culture.Name);
			list.Add(culture);
		}

		public Culture this[string name] { get { return list.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase)); } }
		public Culture this[int index] { get { return list[index]; } }
		public int Count { get { return list.Count; } }
		public Culture DefaultCulture { get { return list.FirstOrDefault(c => c.Default) ?? list.FirstOrDefault(); } }
		public IEnumerator<Culture> GetEnumerator() { return list.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return list.GetEnumerator(); }
	}
}
