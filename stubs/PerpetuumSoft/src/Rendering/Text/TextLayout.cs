// Part of the PerpetuumSoft Reporting stand-in (text handling of PerpetuumSoft.Reporting.Rendering.Text):
// turns simple markup into plain text and breaks text into lines that fit a width.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace PerpetuumSoft.Reporting.Rendering.Text
{
	internal static class TextLayout
	{
		private static readonly Regex breakTag = new Regex(@"<\s*(br|/p|/div|/li)\b[^>]*>", RegexOptions.IgnoreCase);
		private static readonly Regex anyTag = new Regex(@"<[^>]*>");

		/// <summary>
		/// Line height in millimetres for a font size in points.
		/// </summary>
		public static double LineHeight(double fontSize)
		{
			return fontSize * 1.2 * 25.4 / 72;
		}

		/// <summary>
		/// br and paragraph ends become line breaks, other tags are dropped, entities decoded.
		/// </summary>
		public static string PlainFromMarkup(string markup)
		{
			if (string.IsNullOrEmpty(markup))
			{
				return string.Empty;
			}
			string text = markup.Replace("\r\n", "\n").Replace("&edsp;", " ");
			text = breakTag.Replace(text, "\n");
			text = anyTag.Replace(text, string.Empty);
			return WebUtility.HtmlDecode(text).TrimEnd('\n');
		}

		/// <summary>
		/// Breaks text at line breaks and between words so that each line measures at most width
		/// (a single word wider than that is cut between characters).
		/// </summary>
		public static List<string> Wrap(string text, Func<string, double> measure, double width)
		{
			var lines = new List<string>();
			if (string.IsNullOrEmpty(text))
			{
				return lines;
			}
			foreach (string paragraph in text.Replace("\r\n", "\n").TrimEnd('\n').Split('\n'))
			{
				var line = new StringBuilder();
				foreach (string word in paragraph.Split(' '))
				{
					string candidate = line.Length == 0 ? word : line + " " + word;
					if (measure(candidate) <= width || line.Length == 0 && measure(word) <= width)
					{
						line.Length = 0;
						line.Append(candidate);
						continue;
					}
					if (line.Length > 0)
					{
						lines.Add(line.ToString());
						line.Length = 0;
					}
					string rest = word;
					while (rest.Length > 1 && measure(rest) > width)
					{
						int count = rest.Length - 1;
						while (count > 1 && measure(rest.Substring(0, count)) > width)
						{
							count--;
						}
						lines.Add(rest.Substring(0, count));
						rest = rest.Substring(count);
					}
					line.Append(rest);
				}
				lines.Add(line.ToString());
			}
			return lines;
		}
	}
}
