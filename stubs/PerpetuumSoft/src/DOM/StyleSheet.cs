// Stands for the style sheet of a PerpetuumSoft.Reporting.DOM.Document: named text styles that the
// stand-in's report controls refer to by name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace PerpetuumSoft.Reporting.DOM
{
	/// <summary>
	/// Named styles of a document.
	/// </summary>
	public class StyleSheet
	{
		private readonly Dictionary<string, Style> styles = new Dictionary<string, Style>(StringComparer.OrdinalIgnoreCase);

		public IEnumerable<Style> Styles
		{
			get { return styles.Values; }
		}

		public Style this[string name]
		{
			get
			{
				Style style;
				return name != null && styles.TryGetValue(name, out style) ? style : null;
			}
		}

		public void Add(Style style)
		{
			styles[style.Name] = style;
		}
	}

	/// <summary>
	/// Look of a control; an unset value (null) leaves the value it inherits. Written as settings text
	/// "font: DejaVu Sans; size: 9; bold: true; italic: false; color: #000000; background: #eeeeee;
	/// align: left|center|right; border: 0.5 (points); border-color: #000000; padding: 1 (mm)".
	/// </summary>
	public class Style
	{
		public static readonly string[] Keys = { "font", "size", "bold", "italic", "color", "background", "align", "border", "border-color", "padding" };

		private readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public string Name { get; set; }

		public string this[string key]
		{
			get
			{
				string value;
				return values.TryGetValue(key, out value) ? value : null;
			}
			set
			{
				if (Array.IndexOf(Keys, key.ToLowerInvariant()) < 0)
				{
					throw new FormatException("Unknown style setting: " + key);
				}
				values[key.ToLowerInvariant()] = value;
			}
		}

		public string FontName
		{
			get { return this["font"] ?? "DejaVu Sans"; }
		}

		public double FontSize
		{
			get { return GetDouble("size", 9); }
		}

		public bool Bold
		{
			get { return string.Equals(this["bold"], "true", StringComparison.OrdinalIgnoreCase); }
		}

		public bool Italic
		{
			get { return string.Equals(this["italic"], "true", StringComparison.OrdinalIgnoreCase); }
		}

		public string Color
		{
			get { return this["color"] ?? "#000000"; }
		}

		public string BackColor
		{
			get { return this["background"]; }
		}

		public string Align
		{
			get { return (this["align"] ?? "left").ToLowerInvariant(); }
		}

		public double Border
		{
			get { return GetDouble("border", 0); }
		}

		public string BorderColor
		{
			get { return this["border-color"] ?? Color; }
		}

		public double Padding
		{
			get { return GetDouble("padding", 0); }
		}

		private double GetDouble(string key, double defaultValue)
		{
			string text = this[key];
			return string.IsNullOrEmpty(text) ? defaultValue : double.Parse(text, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Takes over every value set in <paramref name="other"/>.
		/// </summary>
		public void Merge(Style other)
		{
			if (other == null)
			{
				return;
			}
			foreach (var pair in other.values)
			{
				values[pair.Key] = pair.Value;
			}
		}

		/// <summary>
		/// Applies settings text "key: value; key: value;".
		/// </summary>
		public void Apply(string settings)
		{
			if (string.IsNullOrEmpty(settings))
			{
				return;
			}
			foreach (string part in settings.Split(';'))
			{
				if (part.Trim().Length == 0)
				{
					continue;
				}
				int colon = part.IndexOf(':');
				if (colon < 0)
				{
					throw new FormatException("Style setting without value: " + part);
				}
				this[part.Substring(0, colon).Trim()] = part.Substring(colon + 1).Trim();
			}
		}

		public static Style Parse(string settings)
		{
			var style = new Style();
			style.Apply(settings);
			return style;
		}

		public override string ToString()
		{
			var sb = new StringBuilder();
			foreach (string key in Keys)
			{
				string value = this[key];
				if (value != null)
				{
					sb.Append(key).Append(": ").Append(value).Append("; ");
				}
			}
			return sb.ToString().TrimEnd();
		}
	}
}
