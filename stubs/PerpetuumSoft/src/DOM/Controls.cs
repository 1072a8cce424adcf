// Stands for the page and the report items of PerpetuumSoft.Reporting.DOM (page, text box, picture,
// shapes, containers, data band, sub-report) in the stand-in's plain form.
using System.Drawing;

namespace PerpetuumSoft.Reporting.DOM
{
	/// <summary>
	/// A page (A4 portrait unless set). In a template its controls flow down from their Top; content
	/// that does not fit between the margins goes on to further pages.
	/// </summary>
	public class Page : ReportControl
	{
		public Page()
		{
			Width = 210;
			Height = 297;
			MarginTop = 15;
			MarginBottom = 15;
		}

		public double MarginTop { get; set; }

		public double MarginBottom { get; set; }
	}

	/// <summary>
	/// Text: fixed text with {data path} or {data path:format} placeholders.
	/// </summary>
	public class TextBox : ReportControl
	{
		public string Text { get; set; }

		/// <summary>
		/// The height follows the wrapped text (none when it is empty).
		/// </summary>
		public bool Fit { get; set; }

		/// <summary>
		/// The filled text is simple markup (br, p, tags, entities) and is shown as plain text.
		/// </summary>
		public bool Markup { get; set; }
	}

	/// <summary>
	/// A picture scaled into its box; Value is a data path to an Image or image bytes.
	/// </summary>
	public class Picture : ReportControl
	{
		public string Value { get; set; }

		public Image Image { get; set; }
	}

	/// <summary>
	/// A line from (Left, Top) to (Left + Width, Top + Height).
	/// </summary>
	public class Line : ReportControl
	{
	}

	/// <summary>
	/// A rectangle drawn with the style's border and background.
	/// </summary>
	public class Box : ReportControl
	{
	}

	/// <summary>
	/// A group of controls kept together on one page; it grows with its children.
	/// </summary>
	public class Panel : ReportControl
	{
	}

	/// <summary>
	/// Controls repeated at the top of every page.
	/// </summary>
	public class PageHeader : Panel
	{
	}

	/// <summary>
	/// Controls repeated at the bottom of every page; {page} and {pages} give the page numbers.
	/// </summary>
	public class PageFooter : Panel
	{
	}

	/// <summary>
	/// Repeats its controls (one row of Height) for each object of the collection that DataSource
	/// gives; inside the band the band's Name is the current object. Header is drawn above the rows
	/// and again at the top of each further page.
	/// </summary>
	public class DataBand : Panel
	{
		public string DataSource { get; set; }

		public Panel Header { get; set; }
	}

	/// <summary>
	/// Another report placed here: either a template resolved by name through the report manager
	/// (TemplateName) or a data path giving an already rendered Document (Value).
	/// </summary>
	public class SubReport : ReportControl
	{
		public string TemplateName { get; set; }

		public string Value { get; set; }
	}
}
