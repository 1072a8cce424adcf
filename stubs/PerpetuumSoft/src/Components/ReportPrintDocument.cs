// Stands for the print document of the PerpetuumSoft Reporting library: prints the pages of a
// prepared report slot through System.Drawing.Printing (a PrintPreviewControl can show it as well).
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using PerpetuumSoft.Reporting.DOM;
using PerpetuumSoft.Reporting.Rendering;

namespace PerpetuumSoft.Reporting.Components
{
	public class ReportPrintDocument : PrintDocument
	{
		private Document document;
		private int pageIndex;
		private int lastPage;

		/// <summary>
		/// The slot whose prepared (rendered) document is printed.
		/// </summary>
		public InlineReportSlot Source { get; set; }

		protected override void OnBeginPrint(PrintEventArgs e)
		{
			base.OnBeginPrint(e);
			if (Source == null)
			{
				throw new InvalidOperationException("No report to print.");
			}
			if (Source.PreparedDocument == null)
			{
				Source.Prepare();
			}
			document = Source.PreparedDocument;
			pageIndex = 0;
			lastPage = document.Pages.Count - 1;
			if (PrinterSettings.PrintRange == PrintRange.SomePages)
			{
				pageIndex = Math.Max(0, PrinterSettings.FromPage - 1);
				lastPage = Math.Min(lastPage, PrinterSettings.ToPage - 1);
			}
		}

		protected override void OnPrintPage(PrintPageEventArgs e)
		{
			base.OnPrintPage(e);
			if (pageIndex > lastPage)
			{
				e.HasMorePages = false;
				return;
			}
			Graphics graphics = e.Graphics;
			GraphicsState state = graphics.Save();
			try
			{
				// Millimetres through the world transform (fonts are sized in world units as well):
				// libgdiplus misplaces text drawn with a page unit other than pixels.
				graphics.PageUnit = GraphicsUnit.Pixel;
				graphics.ScaleTransform(graphics.DpiX / 25.4f, graphics.DpiY / 25.4f);
				if (!OriginAtMargins)
				{
					// The origin is the printable area's corner; pages are laid out from the sheet's corner.
					graphics.TranslateTransform(-e.PageSettings.HardMarginX * 0.254f, -e.PageSettings.HardMarginY * 0.254f);
				}
				PagePainter.Paint(document.Pages[pageIndex], new GdiSurface(graphics));
			}
			finally
			{
				graphics.Restore(state);
			}
			pageIndex++;
			e.HasMorePages = pageIndex <= lastPage;
		}

		/// <summary>
		/// The number of pages of the prepared document (the slot is prepared when it is not yet).
		/// </summary>
		public int PageCount
		{
			get { return Prepared().Pages.Count; }
		}

		/// <summary>
		/// Stand-in only (a preview under Mono, where Print needs an installed printer): draws the page
		/// with the given index, in millimetres from the sheet's corner scaled by the resolution of the
		/// graphics, over its current transform.
		/// </summary>
		public void DrawPage(int pageIndex, Graphics graphics)
		{
			Document prepared = Prepared();
			GraphicsState state = graphics.Save();
			try
			{
				graphics.PageUnit = GraphicsUnit.Pixel;
				graphics.ScaleTransform(graphics.DpiX / 25.4f, graphics.DpiY / 25.4f);
				PagePainter.Paint(prepared.Pages[pageIndex], new GdiSurface(graphics));
			}
			finally
			{
				graphics.Restore(state);
			}
		}

		private Document Prepared()
		{
			if (Source == null)
			{
				throw new InvalidOperationException("No report to print.");
			}
			if (Source.PreparedDocument == null)
			{
				Source.Prepare();
			}
			return Source.PreparedDocument;
		}

		private class GdiSurface : PageSurface
		{
			private readonly Graphics graphics;

			public GdiSurface(Graphics graphics)
			{
				this.graphics = graphics;
			}

			private static Font CreateFont(Style style)
			{
				var fontStyle = (style.Bold ? FontStyle.Bold : FontStyle.Regular) | (style.Italic ? FontStyle.Italic : FontStyle.Regular);
				return new Font(style.FontName, (float) (style.FontSize * 25.4 / 72), fontStyle, GraphicsUnit.World);
			}

			public override double MeasureText(string text, Style style)
			{
				using (Font font = CreateFont(style))
				{
					return graphics.MeasureString(text, font, PointF.Empty, StringFormat.GenericTypographic).Width;
				}
			}

			public override void DrawText(string text, double x, double y, Style style)
			{
				using (Font font = CreateFont(style))
				using (var brush = new SolidBrush(PagePainter.ParseColor(style.Color)))
				{
					graphics.DrawString(text, font, brush, (float) x, (float) y, StringFormat.GenericTypographic);
				}
			}

			public override void FillRectangle(double x, double y, double width, double height, Color color)
			{
				using (var brush = new SolidBrush(color))
				{
					graphics.FillRectangle(brush, (float) x, (float) y, (float) width, (float) height);
				}
			}

			public override void DrawRectangle(double x, double y, double width, double height, double penWidth, Color color)
			{
				using (var pen = new Pen(color, (float) (penWidth * 25.4 / 72)))
				{
					graphics.DrawRectangle(pen, (float) x, (float) y, (float) width, (float) height);
				}
			}

			public override void DrawLine(double x1, double y1, double x2, double y2, double penWidth, Color color)
			{
				using (var pen = new Pen(color, (float) (penWidth * 25.4 / 72)))
				{
					graphics.DrawLine(pen, (float) x1, (float) y1, (float) x2, (float) y2);
				}
			}

			public override void DrawImage(Image image, double x, double y, double width, double height)
			{
				graphics.DrawImage(image, (float) x, (float) y, (float) width, (float) height);
			}
		}
	}
}
