using System;
using System.Runtime.Serialization;

namespace Alrato.Data.Exceptions
{
	[Serializable]
	public class InformationalException : Exception
	{
		public InformationalException() { }
		public InformationalException(string message) : base(message) { }
		public InformationalException(string message, Exception innerException) : base(message, innerException) { }

		// Constructor needed for serialization 
		// when exception propagates from a remoting server to the client.
		public InformationalException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
