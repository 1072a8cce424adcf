// Part of the PerpetuumSoft Reporting stand-in: draws a rendered page (text boxes, lines, boxes,
// pictures) on a drawing surface; the PDF export and the printing each supply a surface.
using System;
using System.Drawing;
using PerpetuumSoft.Reporting.DOM;
using PerpetuumSoft.Reporting.Rendering.Text;

namespace PerpetuumSoft.Reporting.Rendering
{
	/// <summary>
	/// A drawing surface in millimetres from the page's top left corner.
	/// </summary>
	internal abstract class PageSurface
	{
		public abstract double MeasureText(string text, Style style);

		public abstract void DrawText(string text, double x, double y, Style style);

		public abstract void FillRectangle(double x, double y, double width, double height, Color color);

		public abstract void DrawRectangle(double x, double y, double width, double height, double penWidth, Color color);

		public abstract void DrawLine(double x1, double y1, double x2, double y2, double penWidth, Color color);

		public abstract void DrawImage(Image image, double x, double y, double width, double height);
	}

	internal static class PagePainter
	{
		public static void Paint(Page page, PageSurface surface)
		{
			foreach (ReportControl control in page.Controls)
			{
				Paint(control, 0, 0, surface);
			}
		}

		private static void Paint(ReportControl control, double offsetX, double offsetY, PageSurface surface)
		{
			Style style = Style.Parse(control.GenerateScript);
			double x = offsetX + control.Left;
			double y = offsetY + control.Top;
			if (control is Line)
			{
				surface.DrawLine(x, y, x + control.Width, y + control.Height, Math.Max(style.Border, 0.5), ParseColor(style.BorderColor));
			}
			else
			{
				if (style.BackColor != null)
				{
					surface.FillRectangle(x, y, control.Width, control.Height, ParseColor(style.BackColor));
				}
				if (style.Border > 0)
				{
					surface.DrawRectangle(x, y, control.Width, control.Height, style.Border, ParseColor(style.BorderColor));
				}
			}
			var textBox = control as TextBox;
			if (textBox != null && !string.IsNullOrEmpty(textBox.Text))
			{
				double padding = style.Padding;
				double width = control.Width - 2 * padding;
				double lineHeight = TextLayout.LineHeight(style.FontSize);
				double lineTop = y + padding;
				foreach (string line in TextLayout.Wrap(textBox.Text, s => surface.MeasureText(s, style), width))
				{
					if (lineTop + lineHeight > y + control.Height + 0.01)
					{
						break;
					}
					double lineX = x + padding;
					if (style.Align != "left")
					{
						double free = width - surface.MeasureText(line, style);
						lineX += style.Align == "right" ? free : free / 2;
					}
					surface.DrawText(line, lineX, lineTop, style);
					lineTop += lineHeight;
				}
			}
			var picture = control as Picture;
			if (picture != null && picture.Image != null)
			{
				double scale = Math.Min(control.Width / picture.Image.Width, control.Height / picture.Image.Height);
				double width = picture.Image.Width * scale;
				double height = picture.Image.Height * scale;
				double left = x + (style.Align == "right" ? control.Width - width : style.Align == "center" ? (control.Width - width) / 2 : 0);
				surface.DrawImage(picture.Image, left, y, width, height);
			}
			foreach (ReportControl child in control.Controls)
			{
				Paint(child, x, y, surface);
			}
		}

		public static Color ParseColor(string text)
		{
			return ColorTranslator.FromHtml(text);
		}
	}
}
