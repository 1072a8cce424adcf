/*
 * Event data for resolving a requested field name; ColumnKey starts as that name and PropertyType
 * as object until a handler changes them and sets Handled.
 */
using System;
using DataObjects.NET;

namespace Alrato.WinForms.Data
{
	public class CustomFieldNameEventArgs : EventArgs
	{
		public CustomFieldNameEventArgs(Session session, string requestedFieldName)
		{
			Session = session;
			ColumnKey = RequestedFieldName = requestedFieldName;
			PropertyType = typeof (object);
		}

		public string RequestedFieldName { get; private set; }

		public Session Session { get; set; }

		public bool ReadOnly { get; set; }

		public Type PropertyType { get; set; }

		public string ColumnKey { get; set; }

		public bool Handled { get; set; }
	}
}
