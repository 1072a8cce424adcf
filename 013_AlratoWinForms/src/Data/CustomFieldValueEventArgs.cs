/*
 * Event data asking a handler for a field's value on an object; the handler fills Value and sets
 * Handled.
 */
using System;

namespace Alrato.WinForms.Data
{
	public class CustomFieldValueEventArgs : EventArgs
	{
		public CustomFieldValueEventArgs(object _Object, string fieldName)
		{
			Object = _Object;
			FieldName = fieldName;
		}

		public object Object { get; private set; }

		public string FieldName { get; private set; }

		public object Value { get; set; }

		public bool Handled { get; set; }
	}
}
