// Part of the stand-in for DataObjects.NET: the object model (persistent types and their fields) read from the
// registered classes by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DataObjects.NET.Attributes;

namespace DataObjects.NET.ObjectModel
{
	/// <summary>A named element of the object model.</summary>
	public abstract class Node
	{
		public virtual string Name { get; protected set; }
		public override string ToString() { return Name; }
	}

	/// <summary>A persistent type (class or interface) of a domain.</summary>
	public class Type : Node
	{
		private FieldCollection fields;
		private System.Type proxyType;

		internal Type(Domain domain, System.Type sourceType)
		{
			Domain = domain;
			SourceType = sourceType;
			Name = sourceType.Name;
			DbNameAttribute dbName = (DbNameAttribute)Attribute.GetCustomAttribute(sourceType, typeof(DbNameAttribute), false);
			DbName = dbName != null ? dbName.Name : sourceType.Name;
			ID = StableId(sourceType.FullName);
		}

		internal static int StableId(string text)
		{
			unchecked
			{
				uint h = 2166136261;
				foreach (char c in text) { h ^= c; h *= 16777619; }
				return (int)(h & 0x7fffffff) | 1;
			}
		}

		public Domain Domain { get; private set; }
		public int ID { get; private set; }
		public string ShortName { get { return Name; } }
		public string DbName { get; private set; }
		public System.Type SourceType { get; private set; }
		public bool IsInterface { get { return SourceType.IsInterface; } }
		public bool IsAbstract { get { return SourceType.IsInterface || Attribute.IsDefined(SourceType, typeof(AbstractAttribute), false); } }

		/// <summary>The registered type this one derives from, or null.</summary>
		public Type BaseType
		{
			get
			{
				for (System.Type t = SourceType.BaseType; t != null && t != typeof(DataObject); t = t.BaseType)
				{
					Type found = Domain.Types[t];
					if (found != null) return found;
				}
				return null;
			}
		}

		public FieldCollection Fields
		{
			get
			{
				if (fields == null) fields = new FieldCollection(this, BuildFields());
				return fields;
			}
		}

		public bool IsDescendantOf(Type type)
		{
			return type != null && type != this && type.SourceType.IsAssignableFrom(SourceType);
		}

		/// <summary>The field at the other end of a paired collection, or null when the field is not paired.</summary>
		public Field GetPairTo(Field field)
		{
			if (field == null || field.PairToType == null) return null;
			Type other = Domain.Types[field.PairToType];
			return other == null ? null : other.Fields[field.PairToName];
		}

		internal System.Type ProxyType
		{
			get
			{
				if (proxyType == null) proxyType = ProxyBuilder.GetProxyType(SourceType, this);
				return proxyType;
			}
		}

		private List<Field> BuildFields()
		{
			List<Field> list = new List<Field>();
			if (SourceType.IsInterface)
			{
				List<System.Type> all = new List<System.Type> { SourceType };
				all.AddRange(SourceType.GetInterfaces().Where(i => i != typeof(IDataObject)));
				foreach (System.Type i in all)
					foreach (PropertyInfo p in i.GetProperties())
						if (p.GetIndexParameters().Length == 0 && !Attribute.IsDefined(p, typeof(NotPersistentAttribute), true)
							&& !list.Exists(f => f.Name == p.Name))
							list.Add(new Field(this, p));
				return list;
			}
			List<System.Type> chain = new List<System.Type>();
			for (System.Type t = SourceType; t != null && t != typeof(DataObject) && t != typeof(object); t = t.BaseType)
				chain.Insert(0, t);
			Type baseType = BaseType;
			foreach (System.Type t in chain)
			{
				foreach (PropertyInfo p in t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!IsPersistent(p)) continue;
					if (list.Exists(f => f.Name == p.Name)) continue;
					Field declared = baseType != null && t != SourceType ? baseType.Fields[p.Name] : null;
					list.Add(declared ?? new Field(this, p));
				}
			}
			return list;
		}

		internal static bool IsPersistent(PropertyInfo p)
		{
			if (p.GetIndexParameters().Length != 0) return false;
			MethodInfo getter = p.GetGetMethod(true);
			if (getter == null || getter.IsPrivate || getter.IsAssembly) return false;
			if (!getter.IsVirtual || getter.IsFinal) return false;
			if (!getter.IsAbstract && getter.GetBaseDefinition() != getter) return false;
			if (Attribute.IsDefined(p, typeof(NotPersistentAttribute), true)) return false;
			return true;
		}

		public override string ToString() { return Name; }
	}

	/// <summary>A persistent field (property) of a type.</summary>
	public class Field : Node
	{
		private readonly Field declaredField;

		internal Field(Type type, PropertyInfo property) : this(type, property, null) { }

		internal Field(Type type, PropertyInfo property, Field declaredField)
		{
			Type = type;
			PropertyInfo = property;
			this.declaredField = declaredField;
			Name = property.Name;
			DbNameAttribute dbName = (DbNameAttribute)GetAttribute(typeof(DbNameAttribute));
			DbName = dbName != null ? dbName.Name : property.Name;
			SourceType = property.PropertyType;
			NullableAttribute nullable = (NullableAttribute)GetAttribute(typeof(NullableAttribute));
			// strings and plain values need [Nullable] to hold null; references, nullable values and other objects may
			Nullable = nullable != null ? nullable.Value
				: SourceType.IsValueType ? System.Nullable.GetUnderlyingType(SourceType) != null
				: SourceType != typeof(string) && !IsCollection && !IsValueTypeCollection;
			Translatable = GetAttribute(typeof(TranslatableAttribute)) != null;
			ItemTypeAttribute itemType = (ItemTypeAttribute)GetAttribute(typeof(ItemTypeAttribute));
			PairToAttribute pairTo = (PairToAttribute)GetAttribute(typeof(PairToAttribute));
			if (pairTo != null) { PairToType = pairTo.Type; PairToName = pairTo.PropertyName; }
			if (itemType != null) ItemType = itemType.ItemType;
			else if (pairTo != null) ItemType = pairTo.Type;
			else if (IsCollection)
			{
				for (System.Type t = SourceType; t != null; t = t.BaseType)
					if (t.IsGenericType && t.GetGenericArguments().Length == 1) { ItemType = t.GetGenericArguments()[0]; break; }
				if (ItemType == null) ItemType = typeof(IDataObject);
			}
			ContainedAttribute contained = (ContainedAttribute)GetAttribute(typeof(ContainedAttribute));
			Contained = contained != null && contained.Value;
			AutoFixupAttribute fixup = (AutoFixupAttribute)GetAttribute(typeof(AutoFixupAttribute));
			AutoFixup = fixup != null ? fixup.Action : AutoFixupAction.Default;
		}

		public Type Type { get; private set; }
		public string DbName { get; private set; }
		public System.Type SourceType { get; private set; }
		public PropertyInfo PropertyInfo { get; private set; }
		public bool Nullable { get; private set; }
		public bool Translatable { get; private set; }
		public System.Type ItemType { get; private set; }
		public bool Contained { get; private set; }
		public AutoFixupAction AutoFixup { get; private set; }
		internal System.Type PairToType { get; private set; }
		internal string PairToName { get; private set; }

		/// <summary>The field of the type that first declared the property.</summary>
		public Field DeclaredField { get { return declaredField != null ? declaredField.DeclaredField : this; } }

		public bool IsCollection { get { return typeof(DataObjectCollection).IsAssignableFrom(SourceType); } }
		public bool IsValueTypeCollection { get { return typeof(ValueTypeCollection).IsAssignableFrom(SourceType); } }
		/// <summary>The field refers to a persistent object (typed as a persistent class or interface, or any interface).</summary>
		public bool IsReference
		{
			get
			{
				if (IsCollection || IsValueTypeCollection) return false;
				return typeof(IDataObject).IsAssignableFrom(SourceType)
					|| SourceType.IsInterface && !typeof(IEnumerable).IsAssignableFrom(SourceType);
			}
		}

		public object GetAttribute(System.Type attributeType)
		{
			object[] found = PropertyInfo.GetCustomAttributes(attributeType, true);
			if (found.Length > 0) return found[0];
			// Attributes on a property that an interface declares are read from the interface too.
			foreach (System.Type i in PropertyInfo.DeclaringType.GetInterfaces())
			{
				PropertyInfo ip = i.GetProperty(Name);
				if (ip != null)
				{
					found = ip.GetCustomAttributes(attributeType, true);
					if (found.Length > 0) return found[0];
				}
			}
			return null;
		}

		/// <summary>The value a non-nullable field takes instead of null.</summary>
		public object CreateNullSubstitution()
		{
			if (SourceType == typeof(string)) return string.Empty;
			if (SourceType.IsValueType && System.Nullable.GetUnderlyingType(SourceType) == null) return Activator.CreateInstance(SourceType);
			return null;
		}

		internal object DefaultValue
		{
			get { return SourceType.IsValueType && System.Nullable.GetUnderlyingType(SourceType) == null ? Activator.CreateInstance(SourceType) : null; }
		}

		public override string ToString() { return Type.Name + "." + Name; }
	}

	/// <summary>The fields of a type, by name (or DbName); an unknown name gives null.</summary>
	public class FieldCollection : IEnumerable<Field>
	{
		private readonly List<Field> list;
		private readonly Dictionary<string, Field> byName = new Dictionary<string, Field>(StringComparer.OrdinalIgnoreCase);

		internal FieldCollection(Type type, List<Field> fields)
		{
			list = fields;
			foreach (Field f in fields) if (!byName.ContainsKey(f.Name)) byName[f.Name] = f;
			foreach (Field f in fields) if (!byName.ContainsKey(f.DbName)) byName[f.DbName] = f;
		}

		public Field this[string name]
		{
			get
			{
				Field f;
				if (name == null) return null;
				if (byName.TryGetValue(name, out f)) return f;
				return null;
			}
		}

		public int Count { get { return list.Count; } }

		public bool Contains(Field field)
		{
			return field != null && list.Exists(f => f == field || f.DeclaredField == field.DeclaredField);
		}

		public bool Contains(string name) { return this[name] != null; }

		public IEnumerator<Field> GetEnumerator() { return list.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return list.GetEnumerator(); }
	}

	/// <summary>The registered types of a domain; an unknown type gives null.</summary>
	public class TypeCollection : IEnumerable<Type>
	{
		private readonly List<Type> list = new List<Type>();
		private readonly Dictionary<System.Type, Type> bySource = new Dictionary<System.Type, Type>();
		private readonly Dictionary<string, Type> byName = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
		private readonly Dictionary<int, Type> byId = new Dictionary<int, Type>();

		/// <summary>DataObject itself, found by the indexer (its base fields: none) but not listed as a registered type.</summary>
		internal Type Root { get; set; }

		internal void Add(Type type)
		{
			if (bySource.ContainsKey(type.SourceType)) return;
			list.Add(type);
			bySource[type.SourceType] = type;
			byId[type.ID] = type;
			byName[type.SourceType.FullName] = type;
			if (!byName.ContainsKey(type.Name)) byName[type.Name] = type;
			if (!byName.ContainsKey(type.DbName)) byName[type.DbName] = type;
		}

		public Type this[System.Type type]
		{
			get
			{
				if (type == null) return null;
				if (type == typeof(DataObject)) return Root;
				Type t;
				if (bySource.TryGetValue(type, out t)) return t;
				// a generated subclass stands for its persistent base
				if (type.Assembly.IsDynamic && type.BaseType != null) return this[type.BaseType];
				return null;
			}
		}

		public Type this[string name]
		{
			get { Type t; return name != null && byName.TryGetValue(name, out t) ? t : null; }
		}

		public Type FindByID(int id) { Type t; return byId.TryGetValue(id, out t) ? t : null; }

		public int Count { get { return list.Count; } }
		public bool Contains(System.Type type) { return this[type] != null; }

		public IEnumerator<Type> GetEnumerator() { return list.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return list.GetEnumerator(); }
	}
}
