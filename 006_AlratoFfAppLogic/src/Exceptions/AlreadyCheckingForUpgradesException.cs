using System;
using System.Runtime.Serialization;
using Alrato.Ff.Core.Exceptions;

namespace Alrato.Ff.App.Logic.Exceptions
{
    /// <summary>
    /// This exception is thrown when the application allready checks for upgrades when the user tries to check for upgrades
    /// and a check is ongoing.
    /// </summary>
    [Serializable]
    public class AlreadyCheckingForUpgradesException : GalsarixFakturaException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:System.Exception"/> class.
        /// </summary>
        public AlreadyCheckingForUpgradesException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:System.Exception"/> class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public AlreadyCheckingForUpgradesException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:System.Exception"/> class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception. If the innerException parameter is not null, the current exception is raised in a catch block that handles the inner exception.</param>
        public AlreadyCheckingForUpgradesException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:System.Exception"/> class with serialized data.
        /// </summary>
        /// <param name="info">The object that holds the serialized object data.</param>
        /// <param name="context">The contextual information about the source or destination.</param>
        public AlreadyCheckingForUpgradesException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
