using System;
using DataObjects.NET.Security;
using DataObjects.NET;

namespace Alrato.Data.Services {
	public abstract class FilterService : DataService {
		#region Filter method
		
		/// <summary>
		/// Filters a queryresult.
		/// </summary>
		/// <param name="source">The queryresult to filter.</param>
		/// <param name="requiredPermission">The required permission a DataObject must have to not be filtered out.</param>
		/// <returns>The filtered QueryResult.</returns>

		public virtual QueryResult FilterByPermission(QueryResult source, IPermission requiredPermission) {
			// A fresh target is created on each call, so the only duplicates removed are those
			// already inside the source.
			return FilterByPermission(source, Session.CreateQueryResult(), requiredPermission);
		}

		/// <summary>
		/// Filters a DataObjectCollection.
		/// </summary>
		/// <param name="source">The DataObjectCollection to filter.</param>
		/// <param name="requiredPermission">The required permission a DataObject must have to not be filtered out.</param>
		/// <returns>The filtered QueryResult.</returns>

		public virtual QueryResult FilterByPermission(DataObjectCollection source, IPermission requiredPermission) {
			return FilterByPermission(new QueryResult(source.Session, source.GetIDs()), Session.CreateQueryResult() ,requiredPermission);
		}


		/// <summary>
		/// Filters a queryresult.
		/// </summary>
		/// <param name="source">The queryresult to filter.</param>
		/// <param name="target">The queryresult to put the filtered result into.</param>
		/// <param name="requiredPermission">The required permission a DataObject must have to not be filtered out.</param>
		/// <returns>The filtered QueryResult.</returns>

		public virtual QueryResult FilterByPermission(QueryResult source, QueryResult target, IPermission requiredPermission) {
			// The count is read once. Items are checked in source order, and each is added only if
			// the object allows the permission and is not already in the target.
			for (int i = 0, num = source.Count; i < num; i++) {
				DataObject current = source[i];

				if (current.IsAllowed(requiredPermission) && !target.Contains(current))
					target.Add(current);
			}

			return target;
		}

		#endregion
	}
}
