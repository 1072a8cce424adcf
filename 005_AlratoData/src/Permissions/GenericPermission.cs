/*
 * Maps record types to shared permission objects. GetPermission closes an open generic permission
 * type such as GenericReadPermission<> over a record type and caches the result, so each pair
 * yields one object. ReplaceWithGenericPermissions walks a permission, recursing into sets, and
 * swaps the platform's read, change and remove permissions for the cached generic ones of the
 * object's type.
 */
using System;
using System.Linq;
using DataObjects.NET.Security;
using DataObjects.NET.Serialization;
using System.Collections.Generic;
using Alrato.Data.Entities;
using DataObjects.NET;
using DataObjects.NET.Security.Permissions;

namespace Alrato.Data.Permissions
{
  /// <summary>
  /// Subclasses are built by reflection in GetPermission, which relies on their parameterless
  /// constructor.
  /// </summary>
  [Serializable]
  public abstract class GenericPermission : Permission
  {
    /// <summary>
    /// One instance is kept per permission definition and record type, so repeated checks reuse the
    /// same object. GetPermission locks on cache while it reads and fills the dictionaries.
    /// </summary>
    protected static Dictionary<Type, Dictionary<Type, GenericPermission>> cache = new Dictionary<Type, Dictionary<Type, GenericPermission>>();

    protected GenericPermission() { }

    public static GenericPermission GetPermission(Type permission, Type objectType)
    {
      lock (cache)
      {
        if (!cache.ContainsKey(permission))
          cache.Add(permission, new Dictionary<Type, GenericPermission>());

        Dictionary<Type, GenericPermission> permissionCache = cache[permission];

        if (!permissionCache.ContainsKey(objectType))
          permissionCache.Add(objectType, (GenericPermission)Activator.CreateInstance(permission.MakeGenericType(objectType)));

        return cache[permission][objectType];
      }
    }

    public static IPermission ReplaceWithGenericPermissions(IPermission permission, ITypeBasedSecurity obj)
    {
      if (permission is IPermissionSet)
      {
        var perms = (IPermissionSet)permission;

        // The members are copied to a list first, because the set is changed below while the copy
        // is walked.
        var toReplace = new List<IPermission>();
        foreach (IPermission innerPermission in perms)
          toReplace.Add(innerPermission);

        foreach (IPermission innerPermission in toReplace)
        {
          var newPerm = ReplaceWithGenericPermissions(innerPermission, obj);
          // Entries that come back unchanged, such as permissions of other kinds, stay in place;
          // the same set object is returned, not a new one.
          if (!innerPermission.Equals(newPerm))
          {
            perms.Subtract(innerPermission);
            perms.Union(newPerm);
          }
        }

        return perms;
      }
      else
      {
        // obj must be an IDataObject or the cast throws; its SourceType picks the record type that
        // the generic permission is bound to.
        if (permission is ReadPermission)
          return GetPermission(typeof(GenericReadPermission<>), ((IDataObject)obj).Type.SourceType);
        if (permission is ChangePermission)
          return GetPermission(typeof(GenericChangePermission<>), ((IDataObject)obj).Type.SourceType);
        if (permission is RemovePermission)
          return GetPermission(typeof(GenericDeletePermission<>), ((IDataObject)obj).Type.SourceType);
        
        // Any other permission kind passes through as given.
        return permission;
      }
    }
  }
}
