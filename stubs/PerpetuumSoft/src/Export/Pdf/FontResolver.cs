// Part of the PerpetuumSoft Reporting stand-in: the font resolver that PDFsharp 6 needs outside
// Windows. Every family maps to a DejaVu TrueType face from Debian's fonts-dejavu-core (serif and
// monospaced families to DejaVu Serif / Sans Mono), or to Arial from the Windows font folder.
using System;
using System.Collections.Generic;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PerpetuumSoft.Reporting.DOM;

namespace PerpetuumSoft.Reporting.Export.Pdf
{
	internal class ReportFontResolver : IFontResolver
	{
		private static readonly object sync = new object();
		private static readonly Dictionary<string, XFont> fonts = new Dictionary<string, XFont>();
		private static XGraphics measureContext;

		private static readonly string[] folders =
		{
			"/usr/share/fonts/truetype/dejavu",
			"/usr/share/fonts/dejavu",
			"/usr/local/share/fonts",
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Fonts"),
		};

		/// <summary>
		/// Installs this resolver unless the program has set one of its own.
		/// </summary>
		public static void Install()
		{
			lock (sync)
			{
				if (GlobalFontSettings.FontResolver == null)
				{
					GlobalFontSettings.FontResolver = new ReportFontResolver();
				}
			}
		}

		public static XFont GetFont(Style style)
		{
			Install();
			string key = style.FontName + "|" + style.FontSize + "|" + style.Bold + "|" + style.Italic;
			lock (sync)
			{
				XFont font;
				if (!fonts.TryGetValue(key, out font))
				{
					var fontStyle = (style.Bold ? XFontStyleEx.Bold : XFontStyleEx.Regular) | (style.Italic ? XFontStyleEx.Italic : XFontStyleEx.Regular);
					font = new XFont(style.FontName, style.FontSize, fontStyle);
					fonts.Add(key, font);
				}
				return font;
			}
		}

		/// <summary>
		/// Width of the text in millimetres.
		/// </summary>
		public static double Measure(string text, Style style)
		{
			XFont font = GetFont(style);
			lock (sync)
			{
				if (measureContext == null)
				{
					measureContext = XGraphics.CreateMeasureContext(new XSize(2000, 2000), XGraphicsUnit.Point, XPageDirection.Downwards);
				}
				return measureContext.MeasureString(text, font).Width * 25.4 / 72;
			}
		}

		public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
		{
			string family = familyName.ToLowerInvariant();
			string face = family.Contains("mono") || family.Contains("courier") ? "DejaVuSansMono"
				: family.Contains("serif") && !family.Contains("sans") || family.Contains("times") ? "DejaVuSerif"
				: "DejaVuSans";
			string suffix = isBold && isItalic ? "-BoldOblique" : isBold ? "-Bold" : isItalic ? "-Oblique" : string.Empty;
			if (face == "DejaVuSerif")
			{
				suffix = suffix.Replace("Oblique", "Italic");
			}
			string faceName = face + suffix;
			if (FindFile(faceName) == null)
			{
				faceName = "DejaVuSans";
			}
			return new FontResolverInfo(faceName);
		}

		public byte[] GetFont(string faceName)
		{
			string file = FindFile(faceName);
			if (file == null)
			{
				throw new FileNotFoundException("No font file for " + faceName + ": install Debian's fonts-dejavu-core.");
			}
			return File.ReadAllBytes(file);
		}

		private static string FindFile(string faceName)
		{
			foreach (string folder in folders)
			{
				string file = Path.Combine(folder, faceName + ".ttf");
				if (File.Exists(file))
				{
					return file;
				}
			}
			if (faceName == "DejaVuSans")
			{
				string arial = Path.Combine(folders[folders.Length - 1], "arial.ttf");
				return File.Exists(arial) ? arial : null;
			}
			return null;
		}
	}
}
