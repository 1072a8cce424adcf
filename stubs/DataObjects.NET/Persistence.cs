// Part of the stand-in for DataObjects.NET: the database behind a domain. All objects live in one table
// (ID, type name, version, serialized field values): firebird:// through the Firebird ADO.NET client,
// mssql:// through System.Data.SqlClient; any other URL keeps the objects in memory only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using FirebirdSql.Data.FirebirdClient;

namespace DataObjects.NET
{
	/// <summary>IDs of a collection's items, as stored.</summary>
	[Serializable]
	internal sealed class IdList
	{
		public long[] Ids;
		public IdList(long[] ids) { Ids = ids; }
	}

	/// <summary>A struct value with its fields, as stored (references inside it as IDs).</summary>
	[Serializable]
	internal sealed class StructValue
	{
		public string TypeName;
		public Dictionary<string, object> Fields;
	}

	internal class Persistence
	{
		private const string Table = "DO_OBJECTS";
		private readonly string kind;
		private readonly string connectionString;
		private readonly string localFile;
		private DbConnection connection;

		private Persistence(string kind, string connectionString) : this(kind, connectionString, null) { }

		private Persistence(string kind, string connectionString, string localFile)
		{
			this.kind = kind;
			this.connectionString = connectionString;
			this.localFile = localFile;
		}

		public bool Exists { get { return kind != null; } }

		/// <summary>firebird://user:password@/path or mssql://[user:password@]server/database; anything else: memory.</summary>
		public static Persistence Create(string url)
		{
			if (url == null) return new Persistence(null, null);
			int scheme = url.IndexOf("://", StringComparison.Ordinal);
			if (scheme < 0) return new Persistence(null, null);
			string protocol = url.Substring(0, scheme).ToLowerInvariant();
			string rest = url.Substring(scheme + 3);
			string user = null, password = null;
			int at = rest.IndexOf('@');
			if (at >= 0)
			{
				string credentials = rest.Substring(0, at);
				rest = rest.Substring(at + 1);
				int colon = credentials.IndexOf(':');
				user = Uri.UnescapeDataString(colon < 0 ? credentials : credentials.Substring(0, colon));
				password = colon < 0 ? string.Empty : Uri.UnescapeDataString(credentials.Substring(colon + 1));
			}
			if (protocol == "firebird")
			{
				int slash = rest.IndexOf('/');
				string host = slash < 0 ? string.Empty : rest.Substring(0, slash);
				string path = slash < 0 ? rest : rest.Substring(slash + 1);
				FbConnectionStringBuilder b = new FbConnectionStringBuilder();
				b.UserID = user ?? "SYSDBA";
				b.Password = password ?? string.Empty;
				b.Database = path;
				b.Dialect = 3;
				b.Pooling = false;
				if (host.Length == 0) b.ServerType = FbServerType.Embedded;
				else b.DataSource = host;
				return new Persistence("firebird", b.ConnectionString, host.Length == 0 ? path : null);
			}
			if (protocol == "mssql")
			{
				int slash = rest.IndexOf('/');
				SqlConnectionStringBuilder b = new SqlConnectionStringBuilder();
				b.DataSource = slash < 0 ? rest : rest.Substring(0, slash);
				if (slash >= 0) b.InitialCatalog = rest.Substring(slash + 1);
				if (user != null) { b.UserID = user; b.Password = password; }
				else b.IntegratedSecurity = true;
				return new Persistence("mssql", b.ConnectionString);
			}
			return new Persistence(null, null);
		}

		private DbConnection Open()
		{
			if (connection != null && connection.State == ConnectionState.Open) return connection;
			if (localFile != null && !File.Exists(localFile))
				FbConnection.CreateDatabase(connectionString, 16384, true, false);
			connection = kind == "firebird" ? (DbConnection)new FbConnection(connectionString) : new SqlConnection(connectionString);
			connection.Open();
			EnsureTable();
			return connection;
		}

		private DbCommand Command(string text, DbTransaction transaction)
		{
			DbCommand c = connection.CreateCommand();
			c.CommandText = text;
			c.Transaction = transaction;
			return c;
		}

		private static void Add(DbCommand c, string name, object value)
		{
			DbParameter p = c.CreateParameter();
			p.ParameterName = name;
			p.Value = value ?? DBNull.Value;
			c.Parameters.Add(p);
		}

		private void EnsureTable()
		{
			string check = kind == "firebird"
				? "SELECT COUNT(*) FROM RDB$RELATIONS WHERE RDB$RELATION_NAME = @name"
				: "SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = @name";
			using (DbCommand c = Command(check, null))
			{
				Add(c, "@name", Table);
				if (Convert.ToInt32(c.ExecuteScalar()) > 0) return;
			}
			string create = kind == "firebird"
				? "CREATE TABLE " + Table + " (ID BIGINT NOT NULL PRIMARY KEY, TYPENAME VARCHAR(400) NOT NULL, VERSION INTEGER NOT NULL, DATA BLOB SUB_TYPE 0)"
				: "CREATE TABLE " + Table + " (ID BIGINT NOT NULL PRIMARY KEY, TYPENAME NVARCHAR(400) NOT NULL, VERSION INT NOT NULL, DATA VARBINARY(MAX))";
			using (DbCommand c = Command(create, null))
				c.ExecuteNonQuery();
		}

		/// <summary>Reads every stored object.</summary>
		public void Load(Dictionary<long, Domain.Record> records)
		{
			if (kind == null) return;
			DbConnection cn = Open();
			using (DbCommand c = Command("SELECT ID, TYPENAME, VERSION, DATA FROM " + Table, null))
			using (DbDataReader r = c.ExecuteReader())
				while (r.Read())
				{
					Dictionary<string, object> values;
					try { values = r.IsDBNull(3) ? new Dictionary<string, object>() : Deserialize((byte[])r.GetValue(3)); }
					catch (Exception e) { System.Diagnostics.Trace.WriteLine("Object " + r.GetInt64(0) + " could not be read: " + e.Message); values = new Dictionary<string, object>(); }
					records[r.GetInt64(0)] = new Domain.Record { TypeName = r.GetString(1), Version = r.GetInt32(2), Values = values };
				}
		}

		/// <summary>Writes changed objects (null: removed) in one database transaction.</summary>
		public void Write(Dictionary<long, Domain.Record> written)
		{
			if (kind == null || written.Count == 0) return;
			DbConnection cn = Open();
			using (DbTransaction t = cn.BeginTransaction())
			{
				foreach (KeyValuePair<long, Domain.Record> w in written)
				{
					using (DbCommand c = Command("DELETE FROM " + Table + " WHERE ID = @id", t))
					{
						Add(c, "@id", w.Key);
						c.ExecuteNonQuery();
					}
					if (w.Value == null) continue;
					using (DbCommand c = Command("INSERT INTO " + Table + " (ID, TYPENAME, VERSION, DATA) VALUES (@id, @type, @version, @data)", t))
					{
						Add(c, "@id", w.Key);
						Add(c, "@type", w.Value.TypeName);
						Add(c, "@version", w.Value.Version);
						Add(c, "@data", Serialize(w.Value.Values));
						c.ExecuteNonQuery();
					}
				}
				t.Commit();
			}
		}

		#region Serialization

		private static byte[] Serialize(Dictionary<string, object> values)
		{
			BinaryFormatter f = new BinaryFormatter();
			using (MemoryStream s = new MemoryStream())
			{
				try
				{
					f.Serialize(s, values);
					return s.ToArray();
				}
				catch (SerializationException) { }
			}
			// values that can't be serialized (e.g. objects only meant for the running program) are left out
			Dictionary<string, object> kept = new Dictionary<string, object>();
			foreach (KeyValuePair<string, object> v in values)
			{
				try
				{
					using (MemoryStream s = new MemoryStream()) f.Serialize(s, v.Value);
					kept[v.Key] = v.Value;
				}
				catch (SerializationException) { }
			}
			using (MemoryStream s = new MemoryStream())
			{
				f.Serialize(s, kept);
				return s.ToArray();
			}
		}

		private static Dictionary<string, object> Deserialize(byte[] data)
		{
			BinaryFormatter f = new BinaryFormatter();
			f.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
			using (MemoryStream s = new MemoryStream(data))
				return (Dictionary<string, object>)f.Deserialize(s);
		}

		#endregion

		#region Encoding of field values

		public static Dictionary<string, object> Encode(Dictionary<string, object> values)
		{
			Dictionary<string, object> result = new Dictionary<string, object>();
			foreach (KeyValuePair<string, object> v in values) result[v.Key] = EncodeValue(v.Value);
			return result;
		}

		private static bool IsPlain(System.Type t)
		{
			return t.IsPrimitive || t.IsEnum || t == typeof(decimal) || t == typeof(DateTime) || t == typeof(Guid)
				|| t == typeof(TimeSpan) || t == typeof(DateTimeOffset);
		}

		public static object EncodeValue(object value)
		{
			if (value == null) return null;
			DataObject o = value as DataObject;
			if (o != null) return o.StoredState == DataObjectState.Removed ? null : new ObjRef(o.ID);
			if (value is DataObjectCollection) return new IdList(((DataObjectCollection)value).GetIDs());
			if (value is ValueTypeCollection) return ((ValueTypeCollection)value).ToArray().Select(EncodeValue).ToArray();
			System.Type t = value.GetType();
			if (t.IsValueType && !IsPlain(t))
			{
				StructValue s = new StructValue { TypeName = t.AssemblyQualifiedName, Fields = new Dictionary<string, object>() };
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					s.Fields[f.Name] = EncodeValue(f.GetValue(value));
				return s;
			}
			return value;
		}

		public static object Decode(object value, Session session)
		{
			if (value is ObjRef) return session[((ObjRef)value).Id];
			StructValue s = value as StructValue;
			if (s != null)
			{
				System.Type t = System.Type.GetType(s.TypeName) ?? FindType(s.TypeName);
				if (t == null) return null;
				object result = Activator.CreateInstance(t);
				foreach (KeyValuePair<string, object> f in s.Fields)
				{
					FieldInfo fi = t.GetField(f.Key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
					if (fi != null) fi.SetValue(result, DataObject.Coerce(Decode(f.Value, session), fi.FieldType));
				}
				return result;
			}
			return value;
		}

		private static System.Type FindType(string assemblyQualifiedName)
		{
			string name = assemblyQualifiedName.Split(',')[0].Trim();
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				System.Type t = a.GetType(name);
				if (t != null) return t;
			}
			return null;
		}

		/// <summary>A copy of stored values that a session can change without touching the store.</summary>
		public static Dictionary<string, object> CopyValues(Dictionary<string, object> values)
		{
			Dictionary<string, object> result = new Dictionary<string, object>();
			foreach (KeyValuePair<string, object> v in values)
			{
				object value = v.Value;
				if (value is IdList) value = new IdList((long[])((IdList)value).Ids.Clone());
				else if (value is Array) value = ((Array)value).Clone();
				result[v.Key] = value;
			}
			return result;
		}

		/// <summary>True when the stored values refer to the object with the ID.</summary>
		public static bool Mentions(Dictionary<string, object> values, long id)
		{
			foreach (object v in values.Values)
			{
				if (v is ObjRef && ((ObjRef)v).Id == id) return true;
				if (v is IdList && Array.IndexOf(((IdList)v).Ids, id) >= 0) return true;
			}
			return false;
		}

		#endregion
	}
}
