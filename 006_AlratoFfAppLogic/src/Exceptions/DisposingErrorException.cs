/*
 * Exception that carries the exceptions collected while disposing a controller, together with the
 * type being disposed. Each constructor formats its message with that type, using a resource
 * string or a caller-given format, and the serialization constructor and GetObjectData keep both
 * fields across serialization.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using Alrato.Ff.App.Logic.Properties;
using Alrato.Ff.Core.Exceptions;

namespace Alrato.Ff.App.Logic.Exceptions
{
    /// <summary>
    /// Raised when errors are found while disposing a <see cref="ControllerBase"/>
    /// </summary>
    [Serializable]
    public class DisposingErrorException : GalsarixFakturaException 
    {
        private readonly Exception[] exceptions;
        private readonly Type type;

        //default constructor
        public DisposingErrorException()
        {
        }

        /// <summary>
        /// The resource message gets the type as its only format argument.
        /// </summary>
        public DisposingErrorException(Exception[] exceptions, Type type) : base(string.Format(CultureInfo.CurrentCulture, Resources.DisposingErrorException,type))
        {
            this.exceptions = exceptions;
            this.type = type;
        }

        public DisposingErrorException(Exception[] exceptions, Type type, string format) : this(exceptions, type, format, null)
        {
        }

        /// <summary>
        /// The caller's format is filled with the type as argument {0}; any higher placeholder
        /// index makes string.Format throw.
        /// </summary>
        public DisposingErrorException(Exception[] exceptions, Type type, string format, Exception innerException) : base(string.Format(CultureInfo.CurrentCulture, format,type), innerException)
        {
            this.exceptions = exceptions;
            this.type = type;
        }

        public DisposingErrorException(Exception[] exceptions, Type type, Exception innerException) : base(string.Format(CultureInfo.CurrentCulture, Resources.DisposingErrorException, type), innerException)
        {
            this.exceptions = exceptions;
            this.type = type;
        }

        //load serialized exception
        protected DisposingErrorException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Keys and types must match those written by GetObjectData, or deserialization fails.
            exceptions = (Exception[]) info.GetValue("exceptions", typeof (Exception[]));
            type = (Type) info.GetValue("type", typeof (Type));
        }

        /// <summary>
        /// Null when built with the default constructor.
        /// </summary>
        public Exception[] Exceptions { get { return exceptions; } }

        public Type Type { get { return type; } }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("exceptions",exceptions,typeof(Exception[]));
            info.AddValue("type", type, typeof(Type));
        }
    }
}
