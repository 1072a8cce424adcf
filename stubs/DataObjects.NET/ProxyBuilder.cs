// Part of the stand-in for DataObjects.NET: makes concrete subclasses of the abstract persistent classes,
// collections and services at run time (Reflection.Emit). Abstract persistent properties read and write the
// object's field store through GetProperty/SetProperty; any other abstract member throws when called.
// Virtual methods marked [Transactional] with a mode that asks for a transaction run inside one.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("DataObjects.NET.Proxies")]

namespace DataObjects.NET
{
	internal static class ProxyBuilder
	{
		private static readonly object sync = new object();
		private static readonly Dictionary<System.Type, System.Type> cache = new Dictionary<System.Type, System.Type>();
		private static ModuleBuilder module;
		private static int counter;

		private static readonly MethodInfo getProperty = typeof(DataObject).GetMethod("GetProperty", new[] { typeof(string) });
		private static readonly MethodInfo setProperty = typeof(DataObject).GetMethod("SetProperty", new[] { typeof(string), typeof(object) });
		private static readonly ConstructorInfo notImplemented = typeof(NotImplementedException).GetConstructor(new[] { typeof(string) });
		private static readonly MethodInfo valueOrDefault = typeof(DataObject).GetMethod("ValueOrDefault", BindingFlags.Static | BindingFlags.NonPublic);
		private static readonly MethodInfo beginCall = typeof(TransactionalCall).GetMethod("Begin", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
		private static readonly MethodInfo commitCall = typeof(TransactionalCall).GetMethod("Commit", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
		private static readonly MethodInfo failCall = typeof(TransactionalCall).GetMethod("Fail", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);

		/// <summary>A concrete type for the given class: the class itself when it is not abstract.</summary>
		public static System.Type GetProxyType(System.Type type, ObjectModel.Type modelType)
		{
			if (!type.IsAbstract) return type;
			lock (sync)
			{
				System.Type proxy;
				if (cache.TryGetValue(type, out proxy)) return proxy;
				proxy = Build(type, modelType);
				cache[type] = proxy;
				return proxy;
			}
		}

		private static System.Type Build(System.Type type, ObjectModel.Type modelType)
		{
			if (module == null)
			{
				AssemblyBuilder assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(
					new AssemblyName("DataObjects.NET.Proxies"), AssemblyBuilderAccess.Run);
				module = assembly.DefineDynamicModule("DataObjects.NET.Proxies");
			}
			TypeBuilder tb = module.DefineType("DataObjects.NET.Proxies." + type.Name.Replace('`', '_') + "Proxy" + (++counter),
				TypeAttributes.Public | TypeAttributes.Class | TypeAttributes.Sealed | TypeAttributes.Serializable, type);

			foreach (ConstructorInfo ctor in type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (ctor.IsPrivate || ctor.IsAssembly) continue;
				ParameterInfo[] ps = ctor.GetParameters();
				System.Type[] types = Array.ConvertAll(ps, p => p.ParameterType);
				ConstructorBuilder cb = tb.DefineConstructor(MethodAttributes.Public | MethodAttributes.HideBySig
					| MethodAttributes.SpecialName | MethodAttributes.RTSpecialName, CallingConventions.Standard, types);
				ILGenerator il = cb.GetILGenerator();
				il.Emit(OpCodes.Ldarg_0);
				for (int i = 0; i < types.Length; i++) il.Emit(OpCodes.Ldarg, (short)(i + 1));
				il.Emit(OpCodes.Call, ctor);
				il.Emit(OpCodes.Ret);
			}

			bool isDataObject = typeof(DataObject).IsAssignableFrom(type);
			Dictionary<MethodInfo, PropertyInfo> accessors = new Dictionary<MethodInfo, PropertyInfo>();
			for (System.Type t = type; t != null; t = t.BaseType)
				foreach (PropertyInfo p in t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					foreach (MethodInfo m in p.GetAccessors(true))
						if (!accessors.ContainsKey(m)) accessors[m] = p;

			foreach (MethodInfo m in AbstractMethods(type))
			{
				ParameterInfo[] ps = m.GetParameters();
				System.Type[] types = Array.ConvertAll(ps, p => p.ParameterType);
				MethodAttributes attrs = (m.Attributes & MethodAttributes.MemberAccessMask) | MethodAttributes.Virtual
					| MethodAttributes.HideBySig | MethodAttributes.Final | (m.Attributes & MethodAttributes.SpecialName);
				MethodBuilder mb = tb.DefineMethod(m.Name, attrs, m.ReturnType, types);
				ILGenerator il = mb.GetILGenerator();
				PropertyInfo prop;
				bool persistent = isDataObject && accessors.TryGetValue(m, out prop) && ObjectModel.Type.IsPersistent(prop)
					&& prop.GetIndexParameters().Length == 0;
				if (persistent && accessors.TryGetValue(m, out prop) && types.Length == 0 && m.ReturnType != typeof(void))
				{
					il.Emit(OpCodes.Ldarg_0);
					il.Emit(OpCodes.Ldstr, prop.Name);
					il.Emit(OpCodes.Call, getProperty);
					il.Emit(OpCodes.Call, valueOrDefault.MakeGenericMethod(m.ReturnType));
					il.Emit(OpCodes.Ret);
				}
				else if (persistent && accessors.TryGetValue(m, out prop) && types.Length == 1 && m.ReturnType == typeof(void))
				{
					il.Emit(OpCodes.Ldarg_0);
					il.Emit(OpCodes.Ldstr, prop.Name);
					il.Emit(OpCodes.Ldarg_1);
					if (types[0].IsValueType) il.Emit(OpCodes.Box, types[0]);
					il.Emit(OpCodes.Call, setProperty);
					il.Emit(OpCodes.Ret);
				}
				else
				{
					il.Emit(OpCodes.Ldstr, type.FullName + "." + m.Name + " is abstract.");
					il.Emit(OpCodes.Newobj, notImplemented);
					il.Emit(OpCodes.Throw);
				}
				tb.DefineMethodOverride(mb, m);
			}

			foreach (KeyValuePair<MethodInfo, TransactionMode> t in TransactionalMethods(type, accessors))
				WrapInTransaction(tb, t.Key, t.Value);
			return tb.CreateType();
		}

		/// <summary>Overrides the method with one that calls it inside a transaction opened as the mode says.</summary>
		private static void WrapInTransaction(TypeBuilder tb, MethodInfo m, TransactionMode mode)
		{
			ParameterInfo[] ps = m.GetParameters();
			System.Type[] types = Array.ConvertAll(ps, p => p.ParameterType);
			MethodAttributes access = m.Attributes & MethodAttributes.MemberAccessMask;
			if (access == MethodAttributes.FamORAssem) access = MethodAttributes.Family;
			MethodBuilder mb = tb.DefineMethod(m.Name, access | MethodAttributes.Virtual | MethodAttributes.HideBySig
				| MethodAttributes.Final | (m.Attributes & MethodAttributes.SpecialName), m.ReturnType, types);
			for (int i = 0; i < ps.Length; i++) mb.DefineParameter(i + 1, ps[i].Attributes & (ParameterAttributes.In | ParameterAttributes.Out), ps[i].Name);
			ILGenerator il = mb.GetILGenerator();
			LocalBuilder controller = il.DeclareLocal(typeof(TransactionController));
			LocalBuilder result = m.ReturnType == typeof(void) ? null : il.DeclareLocal(m.ReturnType);
			il.Emit(OpCodes.Ldarg_0);
			il.Emit(OpCodes.Ldc_I4, (int)mode);
			il.Emit(OpCodes.Call, beginCall);
			il.Emit(OpCodes.Stloc, controller);
			il.BeginExceptionBlock();
			il.Emit(OpCodes.Ldarg_0);
			for (int i = 0; i < types.Length; i++) il.Emit(OpCodes.Ldarg, (short)(i + 1));
			il.Emit(OpCodes.Call, m);
			if (result != null) il.Emit(OpCodes.Stloc, result);
			il.Emit(OpCodes.Ldloc, controller);
			il.Emit(OpCodes.Call, commitCall);
			il.BeginCatchBlock(typeof(Exception));
			il.Emit(OpCodes.Ldloc, controller);
			il.Emit(OpCodes.Call, failCall);
			il.Emit(OpCodes.Rethrow);
			il.EndExceptionBlock();
			if (result != null) il.Emit(OpCodes.Ldloc, result);
			il.Emit(OpCodes.Ret);
			tb.DefineMethodOverride(mb, m);
		}

		/// <summary>The overridable methods of the class (and property accessors) whose [Transactional] mode asks
		/// for a transaction; the transaction watcher callbacks are left alone, they run while transactions change.</summary>
		private static Dictionary<MethodInfo, TransactionMode> TransactionalMethods(System.Type type, Dictionary<MethodInfo, PropertyInfo> accessors)
		{
			Dictionary<MethodInfo, TransactionMode> result = new Dictionary<MethodInfo, TransactionMode>();
			if (!typeof(DataObject).IsAssignableFrom(type) && !typeof(DataService).IsAssignableFrom(type)) return result;
			HashSet<string> seen = new HashSet<string>();
			HashSet<string> watcherCalls = new HashSet<string>();
			if (typeof(ITransactionEventWatcher).IsAssignableFrom(type))
				foreach (MethodInfo w in typeof(ITransactionEventWatcher).GetMethods()) watcherCalls.Add(w.Name);
			for (System.Type t = type; t != null && t.Assembly != typeof(DataObject).Assembly; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!m.IsVirtual) continue;
					string key = Key(m.GetBaseDefinition());
					if (!seen.Add(key) || m.IsAbstract || m.IsFinal || m.IsGenericMethodDefinition || m.ReturnType.IsByRef) continue;
					if (m.IsAssembly || m.IsPrivate || m.IsFamilyAndAssembly || watcherCalls.Contains(m.Name)) continue;
					TransactionalAttribute a = (TransactionalAttribute)Attribute.GetCustomAttribute(m, typeof(TransactionalAttribute), true);
					PropertyInfo p;
					if (a == null && accessors.TryGetValue(m, out p))
						a = (TransactionalAttribute)Attribute.GetCustomAttribute(p, typeof(TransactionalAttribute), true);
					if (a != null && TransactionalCall.Opens(a.Mode)) result[m] = a.Mode;
				}
			}
			return result;
		}

		/// <summary>The abstract methods of the class that no class below overrides.</summary>
		private static List<MethodInfo> AbstractMethods(System.Type type)
		{
			List<MethodInfo> result = new List<MethodInfo>();
			HashSet<string> overridden = new HashSet<string>();
			for (System.Type t = type; t != null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!m.IsVirtual) continue;
					MethodInfo def = m.GetBaseDefinition();
					if (m.IsAbstract)
					{
						if (!overridden.Contains(Key(m)) && !overridden.Contains(Key(def))) result.Add(m);
					}
					overridden.Add(Key(m));
					overridden.Add(Key(def));
				}
			}
			return result;
		}

		private static string Key(MethodInfo m)
		{
			// a method is known by the (possibly closed generic) class that declares it and its metadata token
			return m.DeclaringType.AssemblyQualifiedName + "#" + m.MetadataToken;
		}
	}
}
