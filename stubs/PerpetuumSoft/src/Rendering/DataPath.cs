// Part of the PerpetuumSoft Reporting stand-in (in place of the library's report scripts): reads
// data paths such as document.Customer.Name, ctx.ResolveFooterText(1), sum(vouchers, 'NetTotal')
// or type(Some.Namespace.Type).Current from the objects of a render, by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using PerpetuumSoft.Framework.Text;

namespace PerpetuumSoft.Reporting.Rendering
{
	/// <summary>
	/// Error in the form of a data path or an unknown name in it.
	/// </summary>
	internal class DataPathException : Exception
	{
		public DataPathException(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// Grammar: path := ['!'] term ('.' name [args] | '[' path ']')* ;
	/// term := number | 'text' | name [args] | '(' path ')' ; args := '(' [path (',' path)*] ')'.
	/// A name starts at a root given by the caller, or is one of the functions type(Full.Type.Name),
	/// sum(collection, 'member path'), count(collection), iif(condition, then, else).
	/// Members of null are null, and so are members an object does not have.
	/// </summary>
	internal class DataPath
	{
		private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		private readonly string text;
		private readonly Func<string, object> root;
		private int position;

		private DataPath(string text, Func<string, object> root)
		{
			this.text = text;
			this.root = root;
		}

		/// <summary>
		/// Evaluates the path; root gives the value of a name at the start of a path, or throws
		/// DataPathException for an unknown one.
		/// </summary>
		public static object Evaluate(string path, Func<string, object> root)
		{
			var parser = new DataPath(path, root);
			object value = parser.ParsePath();
			parser.SkipSpace();
			if (parser.position < parser.text.Length)
			{
				throw parser.Error("unexpected '" + parser.text[parser.position] + "'");
			}
			return value;
		}

		/// <summary>
		/// false for null, false, zero, an empty text and an empty collection; true otherwise.
		/// </summary>
		public static bool IsTrue(object value)
		{
			if (value == null || value is DBNull)
			{
				return false;
			}
			if (value is bool)
			{
				return (bool) value;
			}
			var text = value as string;
			if (text != null)
			{
				return text.Trim().Length > 0;
			}
			if (value is decimal || value is int || value is long || value is double || value is float)
			{
				return Convert.ToDecimal(value, CultureInfo.InvariantCulture) != 0;
			}
			var collection = value as IEnumerable;
			if (collection != null)
			{
				return collection.GetEnumerator().MoveNext();
			}
			return true;
		}

		/// <summary>
		/// Fills {path} and {path:format} placeholders ({{ and }} stand for braces); format names a
		/// TextFormat that root knows, or is a .NET format string. guard runs each evaluation (and
		/// may give a value for a failing one).
		/// </summary>
		public static string Fill(string template, Func<string, object> root, Func<Func<object>, object> guard)
		{
			if (string.IsNullOrEmpty(template) || template.IndexOf('{') < 0 && template.IndexOf('}') < 0)
			{
				return template ?? string.Empty;
			}
			var result = new StringBuilder();
			int i = 0;
			while (i < template.Length)
			{
				char c = template[i];
				if ((c == '{' || c == '}') && i + 1 < template.Length && template[i + 1] == c)
				{
					result.Append(c);
					i += 2;
					continue;
				}
				if (c != '{')
				{
					result.Append(c);
					i++;
					continue;
				}
				int end = FindClose(template, i + 1);
				string content = template.Substring(i + 1, end - i - 1);
				int colon = FindFormatColon(content);
				string path = colon < 0 ? content : content.Substring(0, colon);
				string format = colon < 0 ? null : content.Substring(colon + 1);
				result.Append(Format(guard(() => Evaluate(path, root)), format, root));
				i = end + 1;
			}
			return result.ToString();
		}

		public static string Format(object value, string format, Func<string, object> root)
		{
			if (value == null)
			{
				return string.Empty;
			}
			if (!string.IsNullOrEmpty(format))
			{
				object named = null;
				try
				{
					named = root(format);
				}
				catch (DataPathException)
				{
				}
				var textFormat = named as TextFormat;
				if (textFormat != null)
				{
					return textFormat.Format(value);
				}
				var formattable = value as IFormattable;
				return formattable != null ? formattable.ToString(format, CultureInfo.CurrentCulture) : value.ToString();
			}
			if (value is DateTime)
			{
				return ((DateTime) value).ToString("d", CultureInfo.CurrentCulture);
			}
			if (value is decimal || value is double || value is float)
			{
				return ((IFormattable) value).ToString("N2", CultureInfo.CurrentCulture);
			}
			return Convert.ToString(value, CultureInfo.CurrentCulture);
		}

		private static int FindClose(string template, int start)
		{
			int depth = 0;
			bool quoted = false;
			for (int i = start; i < template.Length; i++)
			{
				char c = template[i];
				if (c == '\'')
				{
					quoted = !quoted;
				}
				else if (!quoted && c == '(')
				{
					depth++;
				}
				else if (!quoted && c == ')')
				{
					depth--;
				}
				else if (!quoted && depth == 0 && c == '}')
				{
					return i;
				}
			}
			throw new DataPathException("No closing '}' in \"" + template + "\".");
		}

		private static int FindFormatColon(string content)
		{
			int depth = 0;
			bool quoted = false;
			for (int i = 0; i < content.Length; i++)
			{
				char c = content[i];
				if (c == '\'')
				{
					quoted = !quoted;
				}
				else if (!quoted && c == '(')
				{
					depth++;
				}
				else if (!quoted && c == ')')
				{
					depth--;
				}
				else if (!quoted && depth == 0 && c == ':')
				{
					return i;
				}
			}
			return -1;
		}

		private DataPathException Error(string message)
		{
			return new DataPathException("Data path \"" + text + "\": " + message + ".");
		}

		private void SkipSpace()
		{
			while (position < text.Length && char.IsWhiteSpace(text[position]))
			{
				position++;
			}
		}

		private bool Take(char c)
		{
			SkipSpace();
			if (position < text.Length && text[position] == c)
			{
				position++;
				return true;
			}
			return false;
		}

		private void Expect(char c)
		{
			if (!Take(c))
			{
				throw Error("'" + c + "' expected");
			}
		}

		private string Name()
		{
			SkipSpace();
			int start = position;
			while (position < text.Length && (char.IsLetterOrDigit(text[position]) || text[position] == '_'))
			{
				position++;
			}
			if (start == position || char.IsDigit(text[start]))
			{
				throw Error("name expected at " + start);
			}
			return text.Substring(start, position - start);
		}

		private object ParsePath()
		{
			bool negate = Take('!');
			object value = ParseTerm();
			while (true)
			{
				if (Take('.'))
				{
					string name = Name();
					SkipSpace();
					if (position < text.Length && text[position] == '(')
					{
						value = CallMethod(value, name, ParseArguments());
					}
					else
					{
						value = GetMember(value, name);
					}
				}
				else if (Take('['))
				{
					object index = ParsePath();
					Expect(']');
					value = GetItem(value, index);
				}
				else
				{
					break;
				}
			}
			return negate ? (object) !IsTrue(value) : value;
		}

		private List<object> ParseArguments()
		{
			var arguments = new List<object>();
			Expect('(');
			if (Take(')'))
			{
				return arguments;
			}
			do
			{
				arguments.Add(ParsePath());
			}
			while (Take(','));
			Expect(')');
			return arguments;
		}

		private object ParseTerm()
		{
			SkipSpace();
			if (position >= text.Length)
			{
				throw Error("value expected");
			}
			char c = text[position];
			if (c == '(')
			{
				position++;
				object value = ParsePath();
				Expect(')');
				return value;
			}
			if (c == '\'')
			{
				int end = text.IndexOf('\'', position + 1);
				if (end < 0)
				{
					throw Error("unclosed text");
				}
				string value = text.Substring(position + 1, end - position - 1);
				position = end + 1;
				return value;
			}
			if (char.IsDigit(c) || c == '-')
			{
				int start = position++;
				while (position < text.Length && (char.IsDigit(text[position]) || text[position] == '.'))
				{
					position++;
				}
				string number = text.Substring(start, position - start);
				return number.Contains(".") ? (object) decimal.Parse(number, CultureInfo.InvariantCulture) : int.Parse(number, CultureInfo.InvariantCulture);
			}
			string name = Name();
			SkipSpace();
			if (name == "type" && position < text.Length && text[position] == '(')
			{
				int end = text.IndexOf(')', position);
				if (end < 0)
				{
					throw Error("unclosed type(");
				}
				string typeName = text.Substring(position + 1, end - position - 1).Trim();
				position = end + 1;
				return new TypeReference(FindType(typeName));
			}
			if (position < text.Length && text[position] == '(')
			{
				return CallFunction(name, ParseArguments());
			}
			return root(name);
		}

		private object CallFunction(string name, List<object> arguments)
		{
			switch (name)
			{
				case "count":
					return Items(arguments[0]).Count();
				case "sum":
					string memberPath = arguments.Count > 1 ? (string) arguments[1] : null;
					decimal sum = 0;
					foreach (object item in Items(arguments[0]))
					{
						object value = memberPath == null ? item : Evaluate(memberPath, n => GetMember(item, n));
						if (value != null)
						{
							sum += Convert.ToDecimal(value, CultureInfo.InvariantCulture);
						}
					}
					return sum;
				case "iif":
					return IsTrue(arguments[0]) ? arguments[1] : arguments[2];
				default:
					throw Error("unknown function " + name);
			}
		}

		private static IEnumerable<object> Items(object collection)
		{
			var enumerable = collection as IEnumerable;
			return enumerable == null || collection is string ? Enumerable.Empty<object>() : enumerable.Cast<object>();
		}

		private static Type FindType(string name)
		{
			lock (types)
			{
				Type type;
				if (types.TryGetValue(name, out type))
				{
					return type;
				}
				type = Type.GetType(name, false);
				if (type == null)
				{
					foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
					{
						type = assembly.GetType(name, false);
						if (type != null)
						{
							break;
						}
					}
				}
				if (type == null)
				{
					throw new DataPathException("Type " + name + " is not loaded.");
				}
				types.Add(name, type);
				return type;
			}
		}

		private class TypeReference
		{
			public readonly Type Type;

			public TypeReference(Type type)
			{
				Type = type;
			}
		}

		public static object GetMember(object target, string name)
		{
			if (target == null)
			{
				return null;
			}
			var typeReference = target as TypeReference;
			Type type = typeReference != null ? typeReference.Type : target.GetType();
			BindingFlags flags = BindingFlags.Public | BindingFlags.FlattenHierarchy | (typeReference != null ? BindingFlags.Static : BindingFlags.Instance);
			object instance = typeReference != null ? null : target;
			// The most derived declaration wins (a property hidden with 'new' is met more than once).
			PropertyInfo property = type.GetProperties(flags)
				.Where(p => p.Name == name && p.GetIndexParameters().Length == 0)
				.OrderByDescending(p => Depth(p.DeclaringType))
				.FirstOrDefault();
			if (property == null && instance != null)
			{
				property = type.GetInterfaces().SelectMany(i => i.GetProperties()).FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0);
			}
			if (property != null)
			{
				return Unwrap(() => property.GetValue(instance, null));
			}
			FieldInfo field = type.GetField(name, flags);
			if (field != null)
			{
				return field.GetValue(instance);
			}
			return null;
		}

		private static int Depth(Type type)
		{
			int depth = 0;
			for (; type != null; type = type.BaseType)
			{
				depth++;
			}
			return depth;
		}

		private object CallMethod(object target, string name, List<object> arguments)
		{
			if (target == null)
			{
				return null;
			}
			var typeReference = target as TypeReference;
			Type type = typeReference != null ? typeReference.Type : target.GetType();
			BindingFlags flags = BindingFlags.Public | BindingFlags.FlattenHierarchy | (typeReference != null ? BindingFlags.Static : BindingFlags.Instance);
			foreach (MethodInfo method in type.GetMethods(flags).Where(m => m.Name == name && m.GetParameters().Length == arguments.Count))
			{
				object[] converted;
				if (TryConvert(method.GetParameters(), arguments, out converted))
				{
					return Unwrap(() => method.Invoke(typeReference != null ? null : target, converted));
				}
			}
			throw Error("no method " + type.Name + "." + name + " for " + arguments.Count + " argument(s)");
		}

		private static bool TryConvert(ParameterInfo[] parameters, List<object> arguments, out object[] converted)
		{
			converted = new object[arguments.Count];
			for (int i = 0; i < parameters.Length; i++)
			{
				Type parameterType = parameters[i].ParameterType;
				object argument = arguments[i];
				if (argument == null ? !parameterType.IsValueType || Nullable.GetUnderlyingType(parameterType) != null : parameterType.IsInstanceOfType(argument))
				{
					converted[i] = argument;
				}
				else if (argument is IConvertible && typeof(IConvertible).IsAssignableFrom(parameterType))
				{
					converted[i] = Convert.ChangeType(argument, parameterType, CultureInfo.InvariantCulture);
				}
				else
				{
					return false;
				}
			}
			return true;
		}

		private static object GetItem(object target, object index)
		{
			if (target == null)
			{
				return null;
			}
			var list = target as IList;
			if (list != null && index is int)
			{
				int i = (int) index;
				return i >= 0 && i < list.Count ? list[i] : null;
			}
			var dictionary = target as IDictionary;
			if (dictionary != null)
			{
				return dictionary.Contains(index) ? dictionary[index] : null;
			}
			return index is int ? Items(target).Skip((int) index).FirstOrDefault() : null;
		}

		private static object Unwrap(Func<object> call)
		{
			try
			{
				return call();
			}
			catch (TargetInvocationException e)
			{
				throw e.InnerException;
			}
		}
	}
}
