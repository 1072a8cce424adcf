/*
 * Converts XHTML-style markup into the reporting engine's bold, italic and underline tag format or
 * into plain text. It does this by parsing the markup under a wrapper root and walking the nodes
 * recursively. It also loads, prepares, registers, merges, exports to PDF and prints report
 * documents through InlineReportSlot. Resolve expands bracketed text functions such as
 * [Name(2):fmt] by splitting text with TextFunctionRegex, passing each function to a
 * caller-supplied handler and HTML-encoding the handler's result. ResolveCollection is a helper
 * that such a handler can use to turn a collection plus an optional index into text.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DataObjects.NET;
using Alrato.Common;
using PerpetuumSoft.Reporting.Components;
using PerpetuumSoft.Reporting.DOM;
using PerpetuumSoft.Reporting.Export.Pdf;
using System.Drawing.Printing;

namespace Alrato.Ff.Core.Reporting
{
	/// <summary>
	/// Provides helper methods for reporting.
	/// </summary>
	public static class ReportingUtils
	{
		#region Private methods

		#region ConvertToAdvancedTextFormatResolveNodes

		/// <summary>
		/// The bold, italic and underline flags describe formatting already opened by enclosing
		/// spans, so a span emits a tag only when it changes that state. Text nodes are appended as
		/// OuterXml, which keeps them escaped until ConvertToAdvancedTextFormat unescapes them.
		/// </summary>
		private static void ConvertToAdvancedTextFormatResolveNodes(StringBuilder result, XmlNodeList nodes, bool bold, bool italic, bool underline)
		{
			foreach (XmlNode node in nodes)
			{
				if (node is XmlText)
				{
					result.Append(node.OuterXml);
				}
				else if (node is XmlElement)
				{
					if (node.Name.ToLowerInvariant() == "span")
					{
						// The style is lowercased and stripped of spaces so that "Font-Weight:
						// Bold" matches. A missing style attribute gives an empty string, and
						// every flag below becomes null.
						string style = ((XmlElement)node).GetAttribute("style").ToLowerInvariant().Replace(" ", string.Empty);

						// Each flag is tri-state: true opens the format, false closes an inherited
						// one, and null inherits the enclosing state.
						bool? bold1 = style.Contains("font-weight:bold") ? (bool?)true : style.Contains("font-weight:normal") ? false : (bool?)null;
						bool? italic1 = style.Contains("font-style:italic") ? (bool?)true : style.Contains("font-style:normal") ? false : (bool?)null;
						bool? underline1 = style.Contains("text-decoration:underline") ? (bool?)true : style.Contains("text-decoration:none") ? false : (bool?)null;
						// Example: inside bold text (bold true), a span with "font-weight:normal"
						// writes "</b>", renders its children unbolded, then writes "<b>" again
						// afterwards. A bold span inside bold text writes nothing.
						if (bold1 == true && !bold)
							result.Append("<b>");
						if (italic1 == true && !italic)
							result.Append("<i>");
						if (underline1 == true && !underline)
							result.Append("<u>");
						if (underline1 == false && underline)
							result.Append("</u>");
						if (italic1 == false && italic)
							result.Append("</i>");
						if (bold1 == false && bold)
							result.Append("</b>");
						// Children receive the effective state, which is the span's explicit value
						// or else the inherited one.
						ConvertToAdvancedTextFormatResolveNodes(result, node.ChildNodes, bold1 ?? bold, italic1 ?? italic, underline1 ?? underline);
						// Tags are undone in the reverse order they were written, so the output
						// nests properly.
						if (underline1 == true && !underline)
							result.Append("</u>");
						if (italic1 == true && !italic)
							result.Append("</i>");
						if (bold1 == true && !bold)
							result.Append("</b>");
						if (bold1 == false && bold)
							result.Append("<b>");
						if (italic1 == false && italic)
							result.Append("<i>");
						if (underline1 == false && underline)
							result.Append("<u>");
					}
					else
					{
						// Elements other than span are copied through with their attributes;
						// InnerXml keeps attribute values escaped.
						if (node.ChildNodes.Count > 0)
						{
							result.Append("<" + node.Name);
							foreach (XmlAttribute att in node.Attributes)
							{
								result.Append(" " + att.Name + "=\"" + att.InnerXml + "\"");
							}
							result.Append(">");
							ConvertToAdvancedTextFormatResolveNodes(result, node.ChildNodes, bold, italic, underline);
							result.Append("</" + node.Name + ">");
						}
						else
						{
							// A childless element is written self-closing and without attributes,
							// for example "<br />".
							result.Append("<" + node.Name + " />");
						}
					}
				}
			}
		}

		#endregion

		#region ConvertToPlainTextResolveNodes

		/// <summary>
		/// Text nodes contribute their unescaped InnerText. Elements with children are flattened, a
		/// childless br becomes a newline, and other empty elements are dropped.
		/// </summary>
		private static void ConvertToPlainTextResolveNodes(StringBuilder result, XmlNodeList nodes)
		{
			foreach (XmlNode node in nodes)
			{
				if (node is XmlText)
				{
					result.Append(node.InnerText);
				}
				else if (node is XmlElement)
				{
					if (node.ChildNodes.Count > 0)
					{
						ConvertToPlainTextResolveNodes(result, node.ChildNodes);
					}
					else
					{
						if (node.Name.ToLower() == "br")
						{
							result.Append(Environment.NewLine);
						}
					}
				}
			}
		}

		#endregion

		#endregion

		#region Public methods

		#region ConvertToAdvancedTextFormat

		public static string ConvertToAdvancedTextFormat(string xhtml)
		{
			if (xhtml == null)
				throw new ArgumentNullException("xhtml");

			XmlDocument doc = new XmlDocument();
			// Wrapping the input in one root lets fragments with bare text or several top-level
			// elements parse. &edsp; is replaced first because it is not an XML-defined entity and
			// LoadXml would throw an XmlException on it.
			doc.LoadXml("<xhtml>" + xhtml.Replace("&edsp;", " ") + "</xhtml>");
			StringBuilder sb = new StringBuilder(xhtml.Length);
			ConvertToAdvancedTextFormatResolveNodes(sb, doc.DocumentElement.ChildNodes, false, false, false);
			// Text was appended escaped, so only &gt; and &lt; are turned back into characters
			// here; &amp; stays encoded.
			return sb.Replace("&gt;", ">").Replace("&lt;", "<").ToString();
		}

		#endregion

		#region ConvertToPlainText

		public static string ConvertToPlainText(string xhtml)
		{
			if (xhtml == null)
				throw new ArgumentNullException("xhtml");

			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<xhtml>" + xhtml.Replace("&edsp;", " ") + "</xhtml>");
			StringBuilder sb = new StringBuilder(xhtml.Length);
			ConvertToPlainTextResolveNodes(sb, doc.DocumentElement.ChildNodes);
			return sb.ToString();
		}

		#endregion

		#region LoadFromString

		/// <summary>
		/// Loads report document from string.
		/// </summary>
		/// <param name="serialized">Serialized document.</param>
		/// <returns>Report document.</returns>
		public static Document LoadFromString(string serialized)
		{
			// An empty string is rejected with ArgumentNullException, the same as null.
			if (string.IsNullOrEmpty(serialized))
				throw new ArgumentNullException("serialized");

			InlineReportSlot slot = new InlineReportSlot() { DocumentStream = serialized };
			return slot.LoadReport();
		}

		#endregion

		#region GetPreparedReportSlot

		/// <summary>
		/// Gets prepared report slot.
		/// </summary>
		/// <param name="document">Report document.</param>
		/// <returns>Prepared report slot.</returns>
		public static InlineReportSlot GetPreparedReportSlot(Document document)
		{
			if (document == null)
				throw new ArgumentNullException("document");

			InlineReportSlot slot = new InlineReportSlot();
			// The document is saved into the slot before Prepare, so the slot has a template to
			// prepare from.
			slot.SaveReport(document);
			slot.Prepare();
			return slot;
		}

		#endregion

		#region GetReportSlot

		/// <summary>
		/// Gets report slot.
		/// </summary>
		/// <param name="document">Report document.</param>
		/// <param name="rm">Report manager.</param>
		/// <returns>Report slot.</returns>
		public static InlineReportSlot GetReportSlot(Document document, ReportManager rm)
		{
			if (document == null)
				throw new ArgumentNullException("document");
			if (rm == null)
				throw new ArgumentNullException("rm");

			InlineReportSlot slot = new InlineReportSlot();
			slot.SaveReport(document);
			// The slot is added to the manager's report collection; unlike GetPreparedReportSlot,
			// it is not prepared here.
			rm.Reports.Add(slot);
			return slot;
		}

		#endregion

		#region MergeDocuments

		/// <summary>
		/// Merges the documents.
		/// </summary>
		/// <param name="documents">Documents list.</param>
		/// <returns>Merged document.</returns>
		public static Document MergeDocuments(IList<Document> documents)
		{
			if (documents == null || documents.Count == 0)
				throw new ArgumentNullException("documents");

			// The first document is changed in place and returned, with the pages of the others
			// appended in order. Example: documents with 2 and 3 pages give the first document 5
			// pages.
			Document mergedDocument = documents[0];
			for (int i = 1; i < documents.Count; i++)
				foreach (Page page in documents[i].Pages)
					mergedDocument.Pages.Add(page);
			return mergedDocument;
		}

		#endregion

		#region GetPdf

		public static byte[] GetPdf(Document document)
		{
			if (document == null)
				throw new ArgumentNullException("document");

			PdfExportFilter exportFilter = new PdfExportFilter();
			using (MemoryStream stream = new MemoryStream())
			{
				exportFilter.Export(document, stream);
				// The bytes are copied out with ToArray before the stream is disposed.
				return stream.ToArray();
			}
		}

		#endregion

		#region TextFunctionRegex

		/// <summary>
		/// Each match is either a run of text without brackets or a bracketed function. Example:
		/// "Total: [Sum(2):N2]" gives the text "Total: " and a function with functionName "Sum",
		/// index "2" and formatting "N2". Characters that neither alternative matches, such as a
		/// lone "[", fall between matches and are not carried into Resolve's output.
		/// </summary>
		private static readonly Regex _textFunctionRegex = new Regex(@"[^\[\]]+ | (?<function> \[ (?<functionName> [^:\[\]\(\)]+) ( \((?<index>[0-9]+)\) )? (:(?<formatting>[^\[\]]+))* \] )", RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);

		/// <summary>
		/// Gets the text function regex.
		/// </summary>
		/// <value>The text function regex.</value>
		public static Regex TextFunctionRegex
		{
			get { return _textFunctionRegex; }
		}

		#endregion

		#region HtmlEncode

		/// <summary>
		/// Makes the html txt.
		/// </summary>
		/// <param name="text">The text.</param>
		/// <returns>Html encoded text.</returns>
		public static string HtmlEncode(string text)
		{
			if (text == null)
				throw new ArgumentNullException("text");

			// "&" is encoded first so later entities are not escaped twice. CRLF is normalized to
			// "\n" first so that each line break becomes exactly one "<br />".
			return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace(Environment.NewLine, "\n").Replace("\n", "<br />");
		}

		#endregion

		#region ResolveCollection

		public static string ResolveCollection(DataObjectCollection collection, Group index, string separator)
		{
			if (collection == null)
				throw new ArgumentNullException("collection");
			if (separator == null)
				throw new ArgumentNullException("separator");

			if (index.Success)
			{
				// The index group is 1-based. Example: "(2)" selects collection[1], while "(0)" or
				// a value past the end yields an empty string.
				int ind = int.Parse(index.Value) - 1;
				if (ind >= collection.Count || ind < 0)
					return string.Empty;

				return collection[ind].ToString();
			}
			
			string result = string.Empty;
			// Each item is prefixed with the separator and the leading separator is then cut off.
			// Example: items A and B with ", " give ", A, B" and then "A, B"; an empty collection
			// gives "".
			foreach (object item in collection)
				result += separator + item;
			return result.Length == 0 ? result : result.Substring(separator.Length);
		}

		#endregion

		#region PrintDocument

		public static void PrintDocument(Document document, PrinterSettings settings)
		{
			// A prepared slot is built from the document and printed with the given settings, and
			// the print document is disposed afterwards.
			using (ReportPrintDocument doc = new ReportPrintDocument())
				{
					doc.Source = GetPreparedReportSlot(document);
					doc.PrinterSettings = settings;
					doc.Print();
				}
		}

		#endregion

		#region Resolve

		#region public delegate string ResolveFunctionHandler(Group functionNameGroup, Group indexGroup, Group formattingGroup, string value)

		/// <summary>
		/// The handler gets the captured groups plus the whole bracketed text and returns the text
		/// that replaces it.
		/// </summary>
		public delegate string ResolveFunctionHandler(Group functionNameGroup, Group indexGroup, Group formattingGroup, string value);

		#endregion

		public static string Resolve(string text, ResolveFunctionHandler resolve)
		{
			if (text == null)
				throw new ArgumentNullException("text");
			if (resolve == null)
				throw new ArgumentNullException("resolve");

			StringBuilder result = new StringBuilder(text.Length * 2);
			foreach (Match m in TextFunctionRegex.Matches(text))
			{
				Group functionGroup = m.Groups["function"];
				if (!functionGroup.Success)
				{
					// Plain text runs are appended as they are, without HtmlEncode.
					result.Append(m.Value);
					continue;
				}
				string value = functionGroup.Value;
				Group functionName = m.Groups["functionName"];
				if (functionName.Success)
				{
					Group index = m.Groups["index"];
					Group formatting = m.Groups["formatting"];
					// The value starts as the raw bracketed text and is replaced by the handler's
					// result.
					value = resolve(functionName, index, formatting, value);
				}
				// Only function output is encoded here, so markup characters and newlines in a
				// handler's result become entities and "<br />".
				result.Append(HtmlEncode(value));
			}
			return result.ToString();
		}

		#endregion

		#endregion	
	}
}
