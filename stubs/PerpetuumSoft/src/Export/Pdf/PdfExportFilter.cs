// Stands for PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter: writes the pages of a rendered
// document as a PDF file, drawn with PDFsharp 6.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PerpetuumSoft.Reporting.DOM;
using PerpetuumSoft.Reporting.Rendering;

namespace PerpetuumSoft.Reporting.Export.Pdf
{
	public class PdfExportFilter : ExportFilter
	{
		public override void Export(Document document, Stream stream)
		{
			if (document == null)
			{
				throw new ArgumentNullException("document");
			}
			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}
			ReportFontResolver.Install();
			using (var pdf = new PdfDocument())
			{
				pdf.Info.Title = document.Name ?? string.Empty;
				foreach (Page page in document.Pages)
				{
					PdfPage pdfPage = pdf.AddPage();
					pdfPage.Width = XUnit.FromMillimeter(page.Width);
					pdfPage.Height = XUnit.FromMillimeter(page.Height);
					using (XGraphics graphics = XGraphics.FromPdfPage(pdfPage))
					{
						PagePainter.Paint(page, new PdfSurface(graphics));
					}
				}
				if (pdf.PageCount == 0)
				{
					pdf.AddPage();
				}
				pdf.Save(stream, false);
			}
		}

		private class PdfSurface : PageSurface
		{
			private readonly XGraphics graphics;

			public PdfSurface(XGraphics graphics)
			{
				this.graphics = graphics;
			}

			private static double Pt(double millimetres)
			{
				return millimetres * 72 / 25.4;
			}

			private static XColor ToXColor(Color color)
			{
				return XColor.FromArgb(color.A, color.R, color.G, color.B);
			}

			public override double MeasureText(string text, Style style)
			{
				return ReportFontResolver.Measure(text, style);
			}

			public override void DrawText(string text, double x, double y, Style style)
			{
				var brush = new XSolidBrush(ToXColor(PagePainter.ParseColor(style.Color)));
				graphics.DrawString(text, ReportFontResolver.GetFont(style), brush, new XPoint(Pt(x), Pt(y)), XStringFormats.TopLeft);
			}

			public override void FillRectangle(double x, double y, double width, double height, Color color)
			{
				graphics.DrawRectangle(new XSolidBrush(ToXColor(color)), Pt(x), Pt(y), Pt(width), Pt(height));
			}

			public override void DrawRectangle(double x, double y, double width, double height, double penWidth, Color color)
			{
				graphics.DrawRectangle(new XPen(ToXColor(color), penWidth), Pt(x), Pt(y), Pt(width), Pt(height));
			}

			public override void DrawLine(double x1, double y1, double x2, double y2, double penWidth, Color color)
			{
				graphics.DrawLine(new XPen(ToXColor(color), penWidth), Pt(x1), Pt(y1), Pt(x2), Pt(y2));
			}

			public override void DrawImage(Image image, double x, double y, double width, double height)
			{
				var png = new MemoryStream();
				try
				{
					image.Save(png, ImageFormat.Png);
				}
				catch (Exception)
				{
					// An image that can't be saved (libgdiplus can't record a Metafile, so a chart's
					// picture is blank under Mono) is left out rather than failing the whole export.
					return;
				}
				png.Position = 0;
				using (XImage xImage = XImage.FromStream(png))
				{
					graphics.DrawImage(xImage, Pt(x), Pt(y), Pt(width), Pt(height));
				}
			}
		}
	}
}
