// Stands for PerpetuumSoft.Reporting.DOM.Document of the PerpetuumSoft Reporting library: a report
// template or a rendered report, both in the stand-in's plain XML form (see README.md).
using System.Collections;
using System.Collections.Generic;

namespace PerpetuumSoft.Reporting.DOM
{
	/// <summary>
	/// A report: a template (pages of text items, bands ... holding data paths) or a rendered report
	/// (pages of fixed text, lines, boxes and pictures).
	/// </summary>
	public class Document
	{
		public Document()
		{
			Pages = new PageCollection();
			Parameters = new ParameterCollection();
			StyleSheet = new StyleSheet();
			Variables = new List<KeyValuePair<string, string>>();
		}

		public string Name { get; set; }

		public PageCollection Pages { get; private set; }

		public ParameterCollection Parameters { get; private set; }

		public StyleSheet StyleSheet { get; set; }

		/// <summary>
		/// Named expressions evaluated once per render (name, expression), usable as roots of data paths.
		/// </summary>
		public List<KeyValuePair<string, string>> Variables { get; private set; }

		/// <summary>
		/// True for the result of a render: its pages hold fixed content only.
		/// </summary>
		public bool IsRendered { get; set; }
	}

	/// <summary>
	/// The pages of a document in order.
	/// </summary>
	public class PageCollection : IEnumerable<Page>
	{
		private readonly List<Page> pages = new List<Page>();

		public int Count
		{
			get { return pages.Count; }
		}

		public Page this[int index]
		{
			get { return pages[index]; }
		}

		public void Add(Page page)
		{
			pages.Add(page);
		}

		public IEnumerator<Page> GetEnumerator()
		{
			return pages.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
