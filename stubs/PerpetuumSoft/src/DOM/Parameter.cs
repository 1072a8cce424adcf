// Stands for Parameter and ParameterCollection of PerpetuumSoft.Reporting.DOM: named report
// parameters whose values data paths can read by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace PerpetuumSoft.Reporting.DOM
{
	/// <summary>
	/// A named value of a report; ParameterType is the full name of the value's type.
	/// </summary>
	public class Parameter
	{
		private object value;

		public string Name { get; set; }

		public string ParameterType { get; set; }

		public object Value
		{
			set { this.value = value; }
		}

		/// <summary>
		/// Returns the value, converted from its stored text to ParameterType where that is a simple type.
		/// </summary>
		public object GetValue()
		{
			string text = value as string;
			if (text == null || string.IsNullOrEmpty(ParameterType))
			{
				return value;
			}
			Type type = Type.GetType(ParameterType, false);
			if (type == null || type == typeof(string) || !typeof(IConvertible).IsAssignableFrom(type))
			{
				return value;
			}
			return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}

		internal object RawValue
		{
			get { return value; }
		}

		internal Parameter Clone()
		{
			return new Parameter { Name = Name, ParameterType = ParameterType, Value = value };
		}
	}

	/// <summary>
	/// Parameters by name; the indexer gives null for a name not held.
	/// </summary>
	public class ParameterCollection : IEnumerable<Parameter>
	{
		private readonly List<Parameter> parameters = new List<Parameter>();

		public Parameter this[string name]
		{
			get { return parameters.Find(p => string.Equals(p.Name, name, StringComparison.Ordinal)); }
		}

		public int Count
		{
			get { return parameters.Count; }
		}

		public void Add(Parameter parameter)
		{
			if (parameter == null)
			{
				throw new ArgumentNullException("parameter");
			}
			parameters.Add(parameter);
		}

		public IEnumerator<Parameter> GetEnumerator()
		{
			return parameters.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
