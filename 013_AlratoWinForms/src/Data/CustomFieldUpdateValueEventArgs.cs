/*
 * Event data that carries an object, a field name and the new value to write into that field, all
 * fixed at construction.
 */
using System;

namespace Alrato.WinForms.Data
{
	public class CustomFieldUpdateValueEventArgs : EventArgs
	{
		public CustomFieldUpdateValueEventArgs(object _Object, string fieldName, object value)
		{
			Object = _Object;
			FieldName = fieldName;
			Value = value;
		}

		public object Object { get; private set; }

		public string FieldName { get; private set; }

		public object Value { get; private set; }
	}
}
