using System;
using System.Runtime.Serialization;
using Alrato.Ff.App.Logic.Properties;
using Alrato.Ff.Core.Exceptions;

namespace Alrato.Ff.App.Logic.Exceptions
{
    /// <summary>
    /// Exception thrown when an attempt to resolve a view failed.
    /// </summary>
    [Serializable]
    public class ViewNotFoundException : GalsarixFakturaException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ViewNotFoundException"/> class.
        /// </summary>
        /// <param name="viewType">The type of view, that was not found.</param>
        public ViewNotFoundException(Type viewType) 
            : this(string.Format(Resources.ViewNotFoundException, viewType))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewNotFoundException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public ViewNotFoundException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewNotFoundException"/> class.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception. If the innerException parameter is not null, the current exception is raised in a catch block that handles the inner exception.</param>
        public ViewNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewNotFoundException"/> class.
        /// </summary>
        /// <param name="info">The object that holds the serialized object data.</param>
        /// <param name="context">The contextual information about the source or destination.</param>
        public ViewNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
