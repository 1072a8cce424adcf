// Part of the stand-in for DataObjects.NET: queries (the OQL subset the program writes, run in memory over the
// session's objects), their parameters and results.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace DataObjects.NET
{
	/// <summary>A named value for an @name in a query text.</summary>
	public class QueryParameter
	{
		public QueryParameter(string name, object value) { Name = name; Value = value; }
		public QueryParameter(string name, DbType type) { Name = name; DbType = type; }
		public string Name { get; set; }
		public object Value { get; set; }
		public DbType DbType { get; set; }
	}

	public class QueryParameterCollection : IEnumerable<QueryParameter>
	{
		private readonly List<QueryParameter> list = new List<QueryParameter>();

		private static string Norm(string name) { return name == null ? null : name.TrimStart('@'); }

		public QueryParameter Add(string name, object value) { QueryParameter p = new QueryParameter(name, value); Add(p); return p; }
		public QueryParameter Add(string name, DbType type) { QueryParameter p = new QueryParameter(name, type); Add(p); return p; }

		public void Add(QueryParameter parameter)
		{
			list.RemoveAll(p => string.Equals(Norm(p.Name), Norm(parameter.Name), StringComparison.OrdinalIgnoreCase));
			list.Add(parameter);
		}

		public QueryParameter this[string name]
		{
			get { return list.FirstOrDefault(p => string.Equals(Norm(p.Name), Norm(name), StringComparison.OrdinalIgnoreCase)); }
		}

		public QueryParameter this[int index] { get { return list[index]; } }
		public int Count { get { return list.Count; } }
		public bool Contains(string name) { return this[name] != null; }
		public void Remove(string name) { list.RemoveAll(p => string.Equals(Norm(p.Name), Norm(name), StringComparison.OrdinalIgnoreCase)); }
		public void Clear() { list.Clear(); }
		public IEnumerator<QueryParameter> GetEnumerator() { return list.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return list.GetEnumerator(); }
	}

	/// <summary>An OQL query of a session, or of the items of one collection.</summary>
	public class Query
	{
		private readonly DataObjectCollection scope;

		internal Query(Session session, string text) : this(session, text, null) { }

		internal Query(Session session, string text, DataObjectCollection scope)
		{
			Session = session;
			Text = text;
			this.scope = scope;
			Parameters = new QueryParameterCollection();
		}

		public Session Session { get; private set; }
		public string Text { get; set; }
		public QueryParameterCollection Parameters { get; private set; }
		public QueryOptions Options { get; set; }

		public QueryResult Execute() { return Execute(-1); }
		/// <summary>
		/// The options argument is ignored here, and so is the Options property: this overload runs
		/// the query exactly as Execute() does, with no limit, while DataObjects.NET applies the
		/// given options to how the query runs.
		/// </summary>
		public QueryResult Execute(QueryOptions options) { return Execute(-1); }

		public QueryResult Execute(int maxCount)
		{
			List<DataObject> found = Run();
			if (maxCount >= 0 && found.Count > maxCount) found = found.GetRange(0, maxCount);
			return new QueryResult(Session, found.Select(o => o.ID).ToArray());
		}

		public int ExecuteCount() { return Run().Count; }

		public long[] ExecuteIDs() { return Run().Select(o => o.ID).ToArray(); }

		private List<DataObject> Run()
		{
			if (string.IsNullOrEmpty(Text)) throw new InvalidOperationException("The query has no text.");
			Oql.Statement statement = Oql.Parse(Text);
			ObjectModel.Type type = Session.Domain.Types[statement.TypeName];
			if (type == null) throw new Oql.OqlException("Unknown type '" + statement.TypeName + "' in query: " + Text);
			IEnumerable<DataObject> candidates = scope != null
				? scope.Items().Where(o => type.SourceType.IsInstanceOfType(o))
				: Session.AllObjects(type.SourceType);
			Oql.Context context = new Oql.Context(Session, Parameters, statement.Alias);
			List<DataObject> result = candidates.Where(o => statement.Where == null || Oql.IsTrue(statement.Where.Eval(o, context))).ToList();
			if (statement.OrderBy.Count > 0)
			{
				IOrderedEnumerable<DataObject> sorted = null;
				foreach (Oql.OrderItem item in statement.OrderBy)
				{
					Oql.OrderItem it = item;
					Func<DataObject, object> key = o => Oql.SortKey(it.Operand.Eval(o, context));
					if (sorted == null) sorted = it.Descending ? result.OrderByDescending(key, Oql.Comparer) : result.OrderBy(key, Oql.Comparer);
					else sorted = it.Descending ? sorted.ThenByDescending(key, Oql.Comparer) : sorted.ThenBy(key, Oql.Comparer);
				}
				result = sorted.ThenBy(o => o.ID).ToList();
			}
			return result;
		}
	}

	/// <summary>Runs a query; the stand-in keeps no cache, every Execute reads the current objects.</summary>
	public class CacheableQuery
	{
		private readonly Query query;
		public CacheableQuery(Query query, TimeSpan timeout) { this.query = query; Timeout = timeout; }
		public TimeSpan Timeout { get; private set; }
		public QueryResult Execute() { return query.Execute(); }
	}

	/// <summary>An ordered list of object IDs whose objects are read from the session on access.</summary>
	public class QueryResult : IEnumerable
	{
		private readonly List<long> ids = new List<long>();

		public QueryResult(Session session) { Session = session; }

		public QueryResult(Session session, long[] ids)
		{
			Session = session;
			if (ids != null) this.ids.AddRange(ids);
		}

		public Session Session { get; private set; }
		public int Count { get { return ids.Count; } }

		public DataObject this[int index] { get { return Session[ids[index]]; } }

		public long[] GetIDs() { return ids.ToArray(); }

		public long[] GetIDs(int start, int count)
		{
			if (start >= ids.Count) return new long[0];
			return ids.GetRange(start, Math.Min(count, ids.Count - start)).ToArray();
		}

		public void SetIDs(long[] newIds)
		{
			ids.Clear();
			if (newIds != null) ids.AddRange(newIds);
		}

		public int IndexOf(DataObject o) { return o == null ? -1 : ids.IndexOf(o.ID); }
		public bool Contains(DataObject o) { return IndexOf(o) >= 0; }
		public void Add(DataObject o) { if (o != null) ids.Add(o.ID); }
		public void AddRange(long[] more) { if (more != null) ids.AddRange(more); }
		public void AddRange(QueryResult other) { if (other != null) ids.AddRange(other.ids); }
		public void Remove(DataObject o) { if (o != null) ids.Remove(o.ID); }
		public void RemoveAt(int index) { ids.RemoveAt(index); }
		public void Insert(int index, DataObject o) { ids.Insert(index, o.ID); }
		public void Clear() { ids.Clear(); }

		public IEnumerator GetEnumerator()
		{
			foreach (long id in ids.ToArray())
			{
				DataObject o = Session[id];
				if (o != null) yield return o;
			}
		}
	}
}
