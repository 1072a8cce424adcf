/*
 * Exception type for the Mapi namespace, with the usual three constructors and a serialization
 * constructor.
 */
using System;
using System.Runtime.Serialization;

namespace Alrato.WinForms.Mapi
{
    [Serializable]
    public class MapiException : Exception
    {       

        public MapiException(): base()
        {            
        }

        public MapiException(string message):base(message)
        {            
        }

        public MapiException(string message, Exception innerException):base(message, innerException)
        {            
        }

        /// <summary>
        /// Goes with the Serializable attribute so the exception can be rebuilt when it is
        /// deserialized.
        /// </summary>
        protected MapiException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }
}
