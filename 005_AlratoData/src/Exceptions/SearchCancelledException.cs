/*
 * Search cancellation exception that derives from OperationCanceledException, so handlers that
 * catch general cancellation also catch it. It is serializable and has the usual exception
 * constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Alrato.Data.Exceptions
{
    [Serializable]
    public class SearchCancelledException : OperationCanceledException
    {
        public SearchCancelledException()
        {
        }

        public SearchCancelledException(string message)
            : base(message)
        {
        }

        public SearchCancelledException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public SearchCancelledException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
