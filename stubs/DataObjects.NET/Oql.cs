// Part of the stand-in for DataObjects.NET: parser and in-memory evaluator of the OQL subset the program writes:
// Select [distinct] Type [as $alias] [Where cond] [Order By {path} [asc|desc], ...], conditions with
// {field} / {a.b} / {"name"} / {$alias.field} / bare names, @parameters, numbers, 'strings', = <> < <= > >=,
// is [not] null, containing, [not] like, starting [with], and/or/not and parentheses. A reference compares
// as its object's ID (0 = none), an enum as its number, a date with a 'yyyy/MM/dd' string or a parameter.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DataObjects.NET.ObjectModel;

namespace DataObjects.NET
{
	internal static class Oql
	{
		public class OqlException : Exception
		{
			public OqlException(string message) : base(message) { }
		}

		/// <summary>The value of a reference field: the object's ID, 0 for none.</summary>
		public struct RefId
		{
			public long Id;
			public RefId(long id) { Id = id; }
		}

		public class Statement
		{
			public string TypeName;
			public string Alias;
			public Node Where;
			public List<OrderItem> OrderBy = new List<OrderItem>();
		}

		public class OrderItem
		{
			public Node Operand;
			public bool Descending;
		}

		public class Context
		{
			public Session Session;
			public QueryParameterCollection Parameters;
			public string Alias;
			public Context(Session session, QueryParameterCollection parameters, string alias)
			{
				Session = session;
				Parameters = parameters;
				Alias = alias;
			}
		}

		#region Tokens

		private enum Kind { Word, Field, Param, Number, String, Op, LParen, RParen, Comma, End }

		private class Token
		{
			public Kind Kind;
			public string Text;
			public override string ToString() { return Kind + ":" + Text; }
			public bool Is(string word) { return Kind == Kind.Word && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase); }
		}

		private static List<Token> Tokenize(string text)
		{
			List<Token> tokens = new List<Token>();
			int i = 0;
			while (i < text.Length)
			{
				char c = text[i];
				if (char.IsWhiteSpace(c)) { i++; continue; }
				if (c == '{')
				{
					int end = text.IndexOf('}', i);
					if (end < 0) throw new OqlException("Missing } in query: " + text);
					tokens.Add(new Token { Kind = Kind.Field, Text = text.Substring(i + 1, end - i - 1).Replace("\"", "").Replace("[", "").Replace("]", "").Trim() });
					i = end + 1;
				}
				else if (c == '\'')
				{
					StringBuilder sb = new StringBuilder();
					i++;
					while (true)
					{
						if (i >= text.Length) throw new OqlException("Missing ' in query: " + text);
						if (text[i] == '\'')
						{
							if (i + 1 < text.Length && text[i + 1] == '\'') { sb.Append('\''); i += 2; continue; }
							i++;
							break;
						}
						sb.Append(text[i++]);
					}
					tokens.Add(new Token { Kind = Kind.String, Text = sb.ToString() });
				}
				else if (c == '@')
				{
					int start = i++;
					while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_')) i++;
					tokens.Add(new Token { Kind = Kind.Param, Text = text.Substring(start, i - start) });
				}
				else if (char.IsDigit(c) || (c == '-' && i + 1 < text.Length && char.IsDigit(text[i + 1])
					&& (tokens.Count == 0 || tokens[tokens.Count - 1].Kind == Kind.Op || tokens[tokens.Count - 1].Kind == Kind.LParen
						|| tokens[tokens.Count - 1].Kind == Kind.Comma || tokens[tokens.Count - 1].Kind == Kind.Word)))
				{
					int start = i++;
					while (i < text.Length && (char.IsDigit(text[i]) || text[i] == '.')) i++;
					tokens.Add(new Token { Kind = Kind.Number, Text = text.Substring(start, i - start) });
				}
				else if (char.IsLetter(c) || c == '_' || c == '$')
				{
					int start = i++;
					while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_' || text[i] == '$' || text[i] == '.')) i++;
					tokens.Add(new Token { Kind = Kind.Word, Text = text.Substring(start, i - start) });
				}
				else if (c == '(') { tokens.Add(new Token { Kind = Kind.LParen, Text = "(" }); i++; }
				else if (c == ')') { tokens.Add(new Token { Kind = Kind.RParen, Text = ")" }); i++; }
				else if (c == ',') { tokens.Add(new Token { Kind = Kind.Comma, Text = "," }); i++; }
				else if ("<>=!".IndexOf(c) >= 0)
				{
					char n = i + 1 < text.Length ? text[i + 1] : ' ';
					string op = (c == '<' && (n == '=' || n == '>')) || (c == '>' && n == '=') || (c == '!' && n == '=')
						? text.Substring(i, 2) : c.ToString();
					i += op.Length;
					tokens.Add(new Token { Kind = Kind.Op, Text = op == "!=" ? "<>" : op });
				}
				else throw new OqlException("Unexpected '" + c + "' in query: " + text);
			}
			tokens.Add(new Token { Kind = Kind.End, Text = "" });
			return tokens;
		}

		#endregion

		#region Parser

		private static readonly Dictionary<string, Statement> cache = new Dictionary<string, Statement>();

		public static Statement Parse(string text)
		{
			lock (cache)
			{
				Statement s;
				if (cache.TryGetValue(text, out s)) return s;
				s = new Parser(text).ParseStatement();
				if (cache.Count > 2000) cache.Clear();
				cache[text] = s;
				return s;
			}
		}

		private class Parser
		{
			private readonly List<Token> tokens;
			private readonly string text;
			private int pos;

			public Parser(string text)
			{
				this.text = text;
				tokens = Tokenize(text);
			}

			private Token Peek { get { return tokens[pos]; } }
			private Token Next() { return tokens[pos++]; }

			private void Expect(string word)
			{
				if (!Peek.Is(word)) throw new OqlException("Expected '" + word + "' at '" + Peek.Text + "' in query: " + text);
				pos++;
			}

			public Statement ParseStatement()
			{
				Statement s = new Statement();
				Expect("select");
				if (Peek.Is("distinct")) pos++;
				Token type = Next();
				if (type.Kind != Kind.Word) throw new OqlException("Expected a type name in query: " + text);
				s.TypeName = type.Text;
				if (Peek.Is("as")) { pos++; s.Alias = Next().Text; }
				if (Peek.Is("where")) { pos++; s.Where = ParseOr(); }
				else if (Peek.Is("and")) { pos++; s.Where = ParseOr(); }
				if (Peek.Is("order"))
				{
					pos++;
					Expect("by");
					while (true)
					{
						OrderItem item = new OrderItem { Operand = ParseOperand() };
						if (Peek.Is("desc")) { item.Descending = true; pos++; }
						else if (Peek.Is("asc")) pos++;
						s.OrderBy.Add(item);
						if (Peek.Kind != Kind.Comma) break;
						pos++;
					}
				}
				if (Peek.Kind != Kind.End) throw new OqlException("Unexpected '" + Peek.Text + "' in query: " + text);
				return s;
			}

			private Node ParseOr()
			{
				Node left = ParseAnd();
				while (Peek.Is("or")) { pos++; left = new Logical(left, ParseAnd(), false); }
				return left;
			}

			private Node ParseAnd()
			{
				Node left = ParseNot();
				while (Peek.Is("and")) { pos++; left = new Logical(left, ParseNot(), true); }
				return left;
			}

			private Node ParseNot()
			{
				if (Peek.Is("not")) { pos++; return new Not(ParseNot()); }
				if (Peek.Kind == Kind.LParen)
				{
					// a parenthesised condition, or a parenthesised operand of a comparison
					int save = pos;
					pos++;
					Node inner = ParseOr();
					if (Peek.Kind != Kind.RParen) throw new OqlException("Missing ) in query: " + text);
					pos++;
					if (Peek.Kind == Kind.Op || Peek.Is("is") || Peek.Is("containing") || Peek.Is("like"))
						return ParseComparison(inner);
					return inner;
				}
				return ParseComparison(ParseOperand());
			}

			private Node ParseComparison(Node left)
			{
				if (Peek.Kind == Kind.Op) return new Compare(left, Next().Text, ParseOperand());
				if (Peek.Is("is"))
				{
					pos++;
					bool not = false;
					if (Peek.Is("not")) { not = true; pos++; }
					Expect("null");
					return new IsNull(left, not);
				}
				bool negate = false;
				if (Peek.Is("not")) { negate = true; pos++; }
				Node result;
				if (Peek.Is("containing")) { pos++; result = new Match(left, ParseOperand(), Match.Mode.Containing); }
				else if (Peek.Is("like")) { pos++; result = new Match(left, ParseOperand(), Match.Mode.Like); }
				else if (Peek.Is("starting")) { pos++; if (Peek.Is("with")) pos++; result = new Match(left, ParseOperand(), Match.Mode.Starting); }
				else if (!negate && left is Constant) return new Truth(left);
				else throw new OqlException("Expected a comparison at '" + Peek.Text + "' in query: " + text);
				return negate ? new Not(result) : result;
			}

			private Node ParseOperand()
			{
				Token t = Next();
				switch (t.Kind)
				{
					case Kind.Field: return new FieldPath(t.Text);
					case Kind.Param: return new Param(t.Text);
					case Kind.String: return new Constant(t.Text);
					case Kind.Number:
						if (t.Text.Contains(".")) return new Constant(decimal.Parse(t.Text, CultureInfo.InvariantCulture));
						return new Constant(long.Parse(t.Text, CultureInfo.InvariantCulture));
					case Kind.Word:
						if (t.Is("null")) return new Constant(null);
						if (t.Is("true")) return new Constant(true);
						if (t.Is("false")) return new Constant(false);
						return new FieldPath(t.Text);
					case Kind.LParen:
						Node inner = ParseOperand();
						if (Next().Kind != Kind.RParen) throw new OqlException("Missing ) in query: " + text);
						return inner;
				}
				throw new OqlException("Unexpected '" + t.Text + "' in query: " + text);
			}
		}

		#endregion

		#region Nodes

		public abstract class Node
		{
			public abstract object Eval(DataObject o, Context c);
		}

		private class Constant : Node
		{
			private readonly object value;
			public Constant(object value) { this.value = value; }
			public override object Eval(DataObject o, Context c) { return value; }
		}

		private class Truth : Node
		{
			private readonly Node inner;
			public Truth(Node inner) { this.inner = inner; }
			public override object Eval(DataObject o, Context c) { return IsTrue(inner.Eval(o, c)); }
		}

		private class Param : Node
		{
			private readonly string name;
			public Param(string name) { this.name = name; }
			public override object Eval(DataObject o, Context c)
			{
				QueryParameter p = c.Parameters[name];
				if (p == null) throw new OqlException("No value for parameter " + name + ".");
				return Normalize(p.Value);
			}
		}

		private class FieldPath : Node
		{
			private readonly string[] parts;

			public FieldPath(string path)
			{
				parts = path.Split('.').Select(p => p.Trim()).Where(p => p.Length > 0).ToArray();
			}

			public override object Eval(DataObject o, Context c)
			{
				int start = 0;
				if (parts.Length > 1 && parts[0].StartsWith("$")) start = 1;
				object current = o;
				for (int i = start; i < parts.Length; i++)
				{
					DataObject d = current as DataObject;
					if (d == null) return current is RefId ? null : current;
					string part = parts[i];
					if (string.Equals(part, "ID", StringComparison.OrdinalIgnoreCase) && d.Type.Fields[part] == null) { current = d.ID; continue; }
					Field f = d.Type.Fields[part];
					if (f == null)
					{
						if (string.Equals(part, "TypeID", StringComparison.OrdinalIgnoreCase)) { current = (long)d.Type.ID; continue; }
						System.Reflection.PropertyInfo p = d.Type.SourceType.GetProperty(part);
						if (p == null || p.GetIndexParameters().Length != 0)
							throw new OqlException("Type " + d.Type.Name + " has no field '" + part + "'.");
						current = p.GetValue(d, null);
						continue;
					}
					object value = f.IsCollection || f.IsValueTypeCollection ? null : d.GetValue(f, f.Translatable ? c.Session.Culture : null);
					if (i == parts.Length - 1 && f.IsReference)
						return new RefId(value == null ? 0 : ((DataObject)value).ID);
					current = value;
				}
				return Normalize(current);
			}
		}

		private class Logical : Node
		{
			private readonly Node left, right;
			private readonly bool and;
			public Logical(Node left, Node right, bool and) { this.left = left; this.right = right; this.and = and; }
			public override object Eval(DataObject o, Context c)
			{
				bool l = IsTrue(left.Eval(o, c));
				if (and ? !l : l) return l;
				return IsTrue(right.Eval(o, c));
			}
		}

		private class Not : Node
		{
			private readonly Node inner;
			public Not(Node inner) { this.inner = inner; }
			/// <summary>
			/// A comparison with null gives false rather than unknown here, so negating it gives
			/// true. In the SQL that DataObjects.NET runs on the database, NOT of an unknown stays
			/// unknown, and the row is left out.
			/// </summary>
			public override object Eval(DataObject o, Context c) { return !IsTrue(inner.Eval(o, c)); }
		}

		private class IsNull : Node
		{
			private readonly Node inner;
			private readonly bool not;
			public IsNull(Node inner, bool not) { this.inner = inner; this.not = not; }
			public override object Eval(DataObject o, Context c)
			{
				object v = inner.Eval(o, c);
				bool isNull = v == null || (v is RefId && ((RefId)v).Id == 0);
				return not ? !isNull : isNull;
			}
		}

		private class Compare : Node
		{
			private readonly Node left, right;
			private readonly string op;
			public Compare(Node left, string op, Node right) { this.left = left; this.op = op; this.right = right; }
			public override object Eval(DataObject o, Context c)
			{
				object l = left.Eval(o, c), r = right.Eval(o, c);
				int? cmp = CompareValues(l, r, op == "=" || op == "<>");
				if (cmp == null) return false;
				switch (op)
				{
					case "=": return cmp == 0;
					case "<>": return cmp != 0;
					case "<": return cmp < 0;
					case "<=": return cmp <= 0;
					case ">": return cmp > 0;
					case ">=": return cmp >= 0;
				}
				throw new OqlException("Unknown operator " + op);
			}
		}

		private class Match : Node
		{
			public enum Mode { Containing, Like, Starting }
			private readonly Node left, right;
			private readonly Mode mode;
			public Match(Node left, Node right, Mode mode) { this.left = left; this.right = right; this.mode = mode; }
			public override object Eval(DataObject o, Context c)
			{
				object l = left.Eval(o, c), r = right.Eval(o, c);
				if (l == null || r == null) return false;
				string s = Convert.ToString(l is RefId ? ((RefId)l).Id : l, CultureInfo.InvariantCulture);
				string p = Convert.ToString(r, CultureInfo.InvariantCulture);
				switch (mode)
				{
					case Mode.Containing: return s.IndexOf(p, StringComparison.OrdinalIgnoreCase) >= 0;
					case Mode.Starting: return s.StartsWith(p, StringComparison.Ordinal);
					default:
						// The % and _ wildcards become regex patterns, and the match ignores case.
						// No escape character is supported, whereas an SQL LIKE can quote
						// wildcards, and there the database collation decides case.
						string pattern = "^" + Regex.Escape(p).Replace("%", ".*").Replace("_", ".") + "$";
						return Regex.IsMatch(s, pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
				}
			}
		}

		#endregion

		#region Values

		public static bool IsTrue(object value)
		{
			if (value is bool) return (bool)value;
			if (value == null) return false;
			if (value is long) return (long)value != 0;
			return true;
		}

		private static object Normalize(object value)
		{
			if (value is DataObject) return new RefId(((DataObject)value).ID);
			if (value is Enum) return Convert.ToInt64(value);
			return value;
		}

		private static bool IsNumber(object v)
		{
			return v is RefId || v is long || v is int || v is short || v is byte || v is decimal || v is double || v is float
				|| v is uint || v is ulong || v is ushort || v is sbyte || v is bool || v is Enum;
		}

		private static decimal ToDecimal(object v)
		{
			if (v is RefId) return ((RefId)v).Id;
			if (v is bool) return (bool)v ? 1 : 0;
			if (v is Enum) return Convert.ToInt64(v);
			if (v is double) { double d = (double)v; return d > (double)decimal.MaxValue ? decimal.MaxValue : d < (double)decimal.MinValue ? decimal.MinValue : (decimal)d; }
			if (v is float) return (decimal)(float)v;
			return Convert.ToDecimal(v, CultureInfo.InvariantCulture);
		}

		private static readonly string[] dateFormats = { "yyyy/MM/dd", "yyyy-MM-dd", "yyyy.MM.dd", "yyyy/MM/dd HH:mm:ss", "yyyy-MM-dd HH:mm:ss", "dd.MM.yyyy", "yyyy-MM-ddTHH:mm:ss" };

		private static bool TryDate(object v, out DateTime date)
		{
			if (v is DateTime) { date = (DateTime)v; return true; }
			string s = v as string;
			if (s != null && (DateTime.TryParseExact(s, dateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
				|| DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)))
				return true;
			date = default(DateTime);
			return false;
		}

		/// <summary>Compares two values; null when they can't be compared (SQL's unknown).</summary>
		public static int? CompareValues(object l, object r, bool equality)
		{
			if (l is RefId && r == null) r = new RefId(0);
			if (r is RefId && l == null) l = new RefId(0);
			if (l == null || r == null) return null;
			if (IsNumber(l) && IsNumber(r)) return ToDecimal(l).CompareTo(ToDecimal(r));
			if (l is DateTime || r is DateTime)
			{
				DateTime a, b;
				if (TryDate(l, out a) && TryDate(r, out b)) return a.CompareTo(b);
				return null;
			}
			if (l is Guid || r is Guid)
			{
				Guid a, b;
				if (Guid.TryParse(l.ToString(), out a) && Guid.TryParse(r.ToString(), out b))
					return a.CompareTo(b);
				return null;
			}
			if (l is TimeSpan && r is TimeSpan) return ((TimeSpan)l).CompareTo((TimeSpan)r);
			if (IsNumber(l) || IsNumber(r))
			{
				decimal a, b;
				if (decimal.TryParse(Convert.ToString(l is RefId ? ((RefId)l).Id : l, CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out a)
					&& decimal.TryParse(Convert.ToString(r is RefId ? ((RefId)r).Id : r, CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out b))
					return a.CompareTo(b);
			}
			// Equal strings are compared ordinally, and ordering uses the current culture ignoring
			// case. DataObjects.NET leaves both to the database server's collation, so case,
			// accents and sort order can come out differently.
			string ls = Convert.ToString(l, CultureInfo.InvariantCulture), rs = Convert.ToString(r, CultureInfo.InvariantCulture);
			return string.CompareOrdinal(ls, rs) == 0 ? 0 : (equality ? string.CompareOrdinal(ls, rs) : string.Compare(ls, rs, StringComparison.CurrentCultureIgnoreCase));
		}

		public static object SortKey(object value)
		{
			return value is RefId ? (object)((RefId)value).Id : value;
		}

		public static readonly IComparer<object> Comparer = new ValueComparer();

		private sealed class ValueComparer : IComparer<object>
		{
			public int Compare(object x, object y)
			{
				if (x == null) return y == null ? 0 : -1;
				if (y == null) return 1;
				return CompareValues(x, y, false) ?? 0;
			}
		}

		#endregion
	}
}
