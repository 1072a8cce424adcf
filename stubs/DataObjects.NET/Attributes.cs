// Part of the stand-in for DataObjects.NET: the attributes that describe persistent classes and their fields.
using System;

namespace DataObjects.NET
{
	/// <summary>Marks a member with the transaction mode it wants; here a marker only.</summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
	public class TransactionalAttribute : Attribute
	{
		public TransactionalAttribute() { Mode = TransactionMode.Default; }
		public TransactionalAttribute(TransactionMode mode) { Mode = mode; }
		public TransactionMode Mode { get; private set; }
	}
}

namespace DataObjects.NET.Attributes
{
	/// <summary>The field is not kept by the store.</summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
	public class NotPersistentAttribute : Attribute { }

	/// <summary>The field may hold null.</summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
	public class NullableAttribute : Attribute
	{
		public NullableAttribute() : this(true) { }
		public NullableAttribute(bool value) { Value = value; }
		public bool Value { get; private set; }
	}

	/// <summary>Maximal length of a string or binary field.</summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
	public class LengthAttribute : Attribute
	{
		public LengthAttribute(int length) { Length = length; }
		public int Length { get; private set; }
		public string DriverTypes { get; set; }
	}

	/// <summary>Item type of a collection field.</summary>
	[AttributeUsage(AttributeTargets.Property, Inherited = true)]
	public class ItemTypeAttribute : Attribute
	{
		public ItemTypeAttribute(Type itemType) { ItemType = itemType; }
		public Type ItemType { get; private set; }
	}

	/// <summary>The collection is the other side of a reference (or collection) field of another type.</summary>
	[AttributeUsage(AttributeTargets.Property, Inherited = true)]
	public class PairToAttribute : Attribute
	{
		public PairToAttribute(Type type, string propertyName) { Type = type; PropertyName = propertyName; }
		public Type Type { get; private set; }
		public string PropertyName { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
	public class IndexedAttribute : Attribute
	{
		public bool Unique { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = true, Inherited = true)]
	public class IndexAttribute : Attribute
	{
		public IndexAttribute(string fields) { Fields = fields; }
		public string Fields { get; private set; }
	}

	/// <summary>Items of the collection belong to its owner and are removed with it.</summary>
	[AttributeUsage(AttributeTargets.Property, Inherited = true)]
	public class ContainedAttribute : Attribute
	{
		public ContainedAttribute() : this(true) { }
		public ContainedAttribute(bool value) { Value = value; }
		public bool Value { get; private set; }
	}

	public enum SqlType
	{
		Default = 0, Boolean, Byte, Int16, Int32, Int64, Decimal, Float, Double, DateTime, Char, VarChar,
		NChar, NVarChar, AnsiText, Text, Binary, VarBinary, Image, Guid, UniqueIdentifier, Money, Time, Variant = 23
	}

	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
	public class SqlTypeAttribute : Attribute
	{
		public SqlTypeAttribute(SqlType type) { Type = type; }
		public SqlType Type { get; private set; }
		public string DriverTypes { get; set; }
	}

	/// <summary>Name of the field (or type) in the store and in OQL.</summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Class, Inherited = true)]
	public class DbNameAttribute : Attribute
	{
		public DbNameAttribute(string name) { Name = name; }
		public string Name { get; private set; }
	}

	/// <summary>The field holds one value per culture.</summary>
	[AttributeUsage(AttributeTargets.Property, Inherited = true)]
	public class TranslatableAttribute : Attribute { }

	/// <summary>The class is not instantiated itself.</summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public class AbstractAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
	public class ValidatorAttribute : Attribute
	{
		public ValidatorAttribute(Type validatorType, params object[] arguments) { ValidatorType = validatorType; Arguments = arguments; }
		public Type ValidatorType { get; private set; }
		public object[] Arguments { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public class NotVersionizedAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Property, Inherited = true)]
	public class SelfReferenceAllowedAttribute : Attribute { }

	public enum AutoFixupAction { Default = 0, None = 1, Clear = 2 }

	/// <summary>What happens to a reference when the object it points to is removed.</summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
	public class AutoFixupAttribute : Attribute
	{
		public AutoFixupAttribute(AutoFixupAction action) { Action = action; }
		public AutoFixupAction Action { get; private set; }
	}

	public enum ChangesTrackingMode { Default = 0, ThroughOwner, Independent, Disabled }

	[AttributeUsage(AttributeTargets.Property, Inherited = true)]
	public class ChangesTrackingAttribute : Attribute
	{
		public ChangesTrackingAttribute(ChangesTrackingMode mode) { Mode = mode; }
		public ChangesTrackingMode Mode { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public class ShareAncestorTableAttribute : Attribute { }
}

namespace DataObjects.NET.Helpers
{
	/// <summary>Validator refusing strings longer than its argument.</summary>
	public class DisallowLongerThan
	{
		public static void Validate(string name, object value, object[] args)
		{
			string s = value as string;
			if (s != null && args != null && args.Length > 0 && s.Length > Convert.ToInt32(args[0]))
				throw new ArgumentException("Value of '" + name + "' is longer than " + args[0] + " characters.");
		}
	}

	/// <summary>Validator asking that no other object of the type holds the same value.</summary>
	public class UniqueValidator
	{
	}
}
