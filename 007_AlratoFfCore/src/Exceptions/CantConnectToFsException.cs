/*
 * Serializable exception shown to the user with a localized cannot-connect message, optionally
 * wrapping the underlying cause. The third constructor rebuilds it during deserialization.
 */
using System;
using DataObjects.NET;
using Alrato.Ff.Core.Properties;
using Alrato.Ff.Localization;

namespace Alrato.Ff.Core.Exceptions
{
  [global::System.Serializable]
  public class CantConnectToFsException : UserMessageException
  {
    public CantConnectToFsException()
      : base(Resources.CantConnectToFsException)
    {
    }

    public CantConnectToFsException(Exception innerException)
      : base(innerException, Resources.CantConnectToFsException)
    {
    }

    public CantConnectToFsException(
      global::System.Runtime.Serialization.SerializationInfo info,
      global::System.Runtime.Serialization.StreamingContext context)
      : base(info, context)
    {
    }
  }
}
