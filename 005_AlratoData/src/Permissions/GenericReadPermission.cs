/*
 * Defines one generic permission per operation (read, change, delete and create), each bound to a
 * record type T. Their Value properties return the instance cached by
 * GenericPermission.GetPermission, so a demand for GenericReadPermission<T>.Value uses the same
 * object the security service demands for T.
 */
using System;
using DataObjects.NET.Security.Permissions;
using DataObjects.NET.Security;
using Alrato.Data.Entities;
using DataObjects.NET.Serialization;

namespace Alrato.Data.Permissions
{
  [Serializable]
  public class GenericReadPermission<T> : GenericPermission
  {
    /// <summary>
    /// Returns the same object on every call for a given T.
    /// </summary>
    public static GenericReadPermission<T> Value { get { return (GenericReadPermission<T>)GenericPermission.GetPermission(typeof(GenericReadPermission<>), typeof(T)); } }
  }

  [Serializable]
  public class GenericChangePermission<T> : GenericPermission 
  {
    public static GenericChangePermission<T> Value { get { return (GenericChangePermission<T>)GenericPermission.GetPermission(typeof(GenericChangePermission<>), typeof(T)); } }
  }

  [Serializable]
  public class GenericDeletePermission<T> : GenericPermission 
  {
    public static GenericDeletePermission<T> Value { get { return (GenericDeletePermission<T>)GenericPermission.GetPermission(typeof(GenericDeletePermission<>), typeof(T)); } }
  }

  /// <summary>
  /// Has no counterpart in ReplaceWithGenericPermissions; TypeBasedSecurityService demands it when
  /// an object is created.
  /// </summary>
  [Serializable]
  public class GenericCreatePermission<T> : GenericPermission 
  {
    public static GenericCreatePermission<T> Value { get { return (GenericCreatePermission<T>)GenericPermission.GetPermission(typeof(GenericCreatePermission<>), typeof(T)); } }
  }
}
