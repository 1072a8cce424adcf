// Part of the stand-in for DataObjects.NET: principals (users, roles), permissions and access control lists.
// The stand-in keeps the users and roles as persistent objects and checks passwords at login; permission
// checks on objects are permissive (a single-user desktop store).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using DataObjects.NET.Attributes;

namespace DataObjects.NET.Security
{
	public enum HashingMethod { None = 0, MD5, SHA1 }

	/// <summary>A permission; permissions are equal when they are of the same class.</summary>
	public interface IPermission
	{
		bool Equals(object obj);
	}

	/// <summary>A set of permissions.</summary>
	public interface IPermissionSet : IPermission, IEnumerable
	{
		void Subtract(IPermission permission);
		void Union(IPermission permission);
		bool Contains(IPermission permission);
	}

	[Serializable]
	public abstract class Permission : IPermission
	{
		protected Permission() { }
		public override bool Equals(object obj) { return obj != null && obj.GetType() == GetType(); }
		public override int GetHashCode() { return GetType().GetHashCode(); }
		public override string ToString() { return GetType().Name; }
	}

	[Serializable]
	public class PermissionSet : IPermissionSet
	{
		private readonly List<IPermission> items = new List<IPermission>();
		public PermissionSet() { }
		public PermissionSet(params IPermission[] permissions) { foreach (IPermission p in permissions) Union(p); }
		public void Subtract(IPermission permission)
		{
			if (permission is IPermissionSet) { foreach (IPermission p in (IPermissionSet)permission) Subtract(p); return; }
			items.RemoveAll(p => p.Equals(permission));
		}
		public void Union(IPermission permission)
		{
			if (permission is IPermissionSet) { foreach (IPermission p in (IPermissionSet)permission) Union(p); return; }
			if (!Contains(permission)) items.Add(permission);
		}
		public bool Contains(IPermission permission) { return items.Exists(p => p.Equals(permission)); }
		public IEnumerator GetEnumerator() { return items.ToArray().GetEnumerator(); }
	}

	/// <summary>Allowed and denied permissions of one object, per principal.</summary>
	public class AccessControlList
	{
		private readonly Dictionary<long, PermissionSet> allowed = new Dictionary<long, PermissionSet>();
		private readonly Dictionary<long, PermissionSet> denied = new Dictionary<long, PermissionSet>();

		private static PermissionSet Get(Dictionary<long, PermissionSet> d, Principal principal)
		{
			long key = principal == null ? 0 : principal.ID;
			PermissionSet set;
			if (!d.TryGetValue(key, out set)) d[key] = set = new PermissionSet();
			return set;
		}
		public void Allow(Principal principal, IPermission permission) { Allow(principal, permission, true); }
		/// <summary>
		/// The inheritable flag is ignored in this stub, so nothing here records whether a
		/// permission passes down to other objects; the library's list keeps that flag with the
		/// entry.
		/// </summary>
		public void Allow(Principal principal, IPermission permission, bool inheritable)
		{
			Get(denied, principal).Subtract(permission);
			Get(allowed, principal).Union(permission);
		}
		public void Deny(Principal principal, IPermission permission)
		{
			Get(allowed, principal).Subtract(permission);
			Get(denied, principal).Union(permission);
		}
		public void RemoveAllowed(Principal principal, IPermission permission) { Get(allowed, principal).Subtract(permission); }
		public void RemoveDenied(Principal principal, IPermission permission) { Get(denied, principal).Subtract(permission); }
		public bool IsDenied(Principal principal, IPermission permission) { return Get(denied, principal).Contains(permission); }
		public bool IsAllowed(Principal principal, IPermission permission) { return Get(allowed, principal).Contains(permission); }
	}

	/// <summary>Base of users and roles.</summary>
	public abstract class Principal : DataObject
	{
		[Indexed, Length(128)]
		public abstract string Name { get; set; }

		protected virtual void OnCreate(string name)
		{
			Name = name;
		}

		public override string ToString() { return Name; }
	}

	public abstract class Role : Principal
	{
	}

	public abstract class User : Principal
	{
		[ItemType(typeof(Role))]
		public abstract DataObjectCollection Roles { get; }

		/// <summary>True when the password fits the one set with SetPassword.</summary>
		public virtual bool CheckPassword(string password) { return true; }
	}

	/// <summary>User with a hashed password.</summary>
	public abstract class StdUser : User
	{
		[Nullable, Length(128)]
		public abstract string PasswordHash { get; set; }

		public abstract HashingMethod PasswordHashingMethod { get; set; }

		public void SetPassword(string password) { SetPassword(password, HashingMethod.MD5); }

		public void SetPassword(string password, HashingMethod method)
		{
			PasswordHashingMethod = method;
			PasswordHash = Hash(password ?? string.Empty, method);
		}

		public override bool CheckPassword(string password)
		{
			if (PasswordHash == null) return true;
			return PasswordHash == Hash(password ?? string.Empty, PasswordHashingMethod);
		}

		private static string Hash(string password, HashingMethod method)
		{
			if (method == HashingMethod.None) return password;
			byte[] data = Encoding.UTF8.GetBytes(password);
			byte[] hash;
			using (HashAlgorithm algorithm = method == HashingMethod.SHA1 ? (HashAlgorithm)SHA1.Create() : MD5.Create())
				hash = algorithm.ComputeHash(data);
			return Convert.ToBase64String(hash);
		}
	}
}

namespace DataObjects.NET.Security.Permissions
{
	[Serializable] public class ReadPermission : Permission { public static readonly ReadPermission Value = new ReadPermission(); }
	[Serializable] public class ChangePermission : Permission { public static readonly ChangePermission Value = new ChangePermission(); }
	[Serializable] public class RemovePermission : Permission { public static readonly RemovePermission Value = new RemovePermission(); }
	[Serializable] public class AdministrationPermission : Permission { public static readonly AdministrationPermission Value = new AdministrationPermission(); }
	[Serializable] public class OwnerPermission : Permission { public static readonly OwnerPermission Value = new OwnerPermission(); }
	[Serializable] public class ChangePermissionsPermission : Permission { public static readonly ChangePermissionsPermission Value = new ChangePermissionsPermission(); }
}
