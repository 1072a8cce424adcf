/*
 * Informational exception that reports which property and value were not in a list. Both fields
 * are written to and read back from serialization info under the keys "PropertyName" and "Value",
 * so they survive serialization. The constructors that take only a message leave both fields null.
 */
using System;
using System.Runtime.Serialization;

namespace Alrato.Data.Exceptions
{
	[Serializable]
	public class NotInListException : InformationalException
	{
		public NotInListException()
		{}
		public NotInListException(string message) : base(message)
		{}
		public NotInListException(string message, string propertyName, string value) : base(message)
		{
			PropertyName = propertyName;
			Value = value;
		}

		public NotInListException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			PropertyName = info.GetString("PropertyName");
			Value = info.GetString("Value");
		}

		public string PropertyName { get; set; }
		public string Value { get; set; }

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("PropertyName", PropertyName);
			info.AddValue("Value", Value);
			base.GetObjectData(info, context);
		}
	}
}
