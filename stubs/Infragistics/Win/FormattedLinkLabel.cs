// Stand-in for Infragistics.Win.FormattedLinkLabel, written from the callers in 006 (ApplicationMessageLogic,
// SalesItemCalculationController): parses a value stored as formatted text (XHTML-like markup such as
// <b>..</b>, <br/>, &amp;) and gives its plain text.
using System;
using System.Text;
using System.Xml;

namespace Infragistics.Win.FormattedLinkLabel
{
	public class ParsedFormattedTextValue
	{
		public enum ValueType
		{
			PlainText = 0,
			FormattedText = 1,
			/// <summary>
			/// Formatted text when it parses as markup, plain text otherwise (SalesItemCalculationController
			/// passes it by number, as 3, for item descriptions).
			/// </summary>
			FormattedTextOrPlainText = 3
		}

		private readonly XmlElement root;
		private readonly string plainText;

		private ParsedFormattedTextValue(XmlElement root, string plainText)
		{
			this.root = root;
			this.plainText = plainText;
		}

		/// <summary>
		/// Parses the value; markup that does not parse as formatted text is kept as plain text, and for
		/// ValueType.FormattedText the parse error is given back in exception.
		/// </summary>
		public static ParsedFormattedTextValue Parse(string value, ValueType valueType, out Exception exception)
		{
			exception = null;
			value = value ?? string.Empty;
			if (valueType == ValueType.PlainText)
				return new ParsedFormattedTextValue(null, value);
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml("<root>" + value.Replace("&nbsp;", "&#160;").Replace("&edsp;", " ") + "</root>");
				return new ParsedFormattedTextValue(doc.DocumentElement, null);
			}
			catch (XmlException ex)
			{
				if (valueType == ValueType.FormattedText)
					exception = ex;
				return new ParsedFormattedTextValue(null, value);
			}
		}

		/// <summary>
		/// The text without markup; line breaks (br, p) are kept as new lines when keepLineBreaks, else
		/// become spaces.
		/// </summary>
		public string GetText(bool keepLineBreaks)
		{
			string newLine = keepLineBreaks ? Environment.NewLine : " ";
			if (root == null)
				return keepLineBreaks ? plainText : plainText.Replace("\r\n", " ").Replace('\n', ' ');
			StringBuilder sb = new StringBuilder();
			AppendText(sb, root, newLine);
			return sb.ToString().Trim();
		}

		private static void AppendText(StringBuilder sb, XmlNode node, string newLine)
		{
			foreach (XmlNode child in node.ChildNodes)
			{
				if (child is XmlText || child is XmlWhitespace || child is XmlSignificantWhitespace || child is XmlCDataSection)
					sb.Append(child.Value);
				else if (child is XmlElement)
				{
					string name = child.Name.ToLowerInvariant();
					if (name == "br")
						sb.Append(newLine);
					AppendText(sb, child, newLine);
					if (name == "p" || name == "div")
						sb.Append(newLine);
				}
			}
		}
	}
}
