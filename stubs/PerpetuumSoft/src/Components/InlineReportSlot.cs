// Stands for PerpetuumSoft.Reporting.Components.InlineReportSlot: one report template held as a
// document or as its serialized text, rendered with the data sources of the report manager that the
// slot was added to.
using System;
using PerpetuumSoft.Reporting.DOM;
using PerpetuumSoft.Reporting.Rendering;

namespace PerpetuumSoft.Reporting.Components
{
	public class InlineReportSlot
	{
		private Document document;
		private string documentStream;

		internal ReportManager Manager { get; set; }

		/// <summary>
		/// The document in the stand-in's XML form.
		/// </summary>
		public string DocumentStream
		{
			get { return document != null ? DocumentXml.Write(document) : documentStream; }
			set
			{
				documentStream = value;
				document = null;
				PreparedDocument = null;
			}
		}

		/// <summary>
		/// The rendered document after Prepare.
		/// </summary>
		internal Document PreparedDocument { get; private set; }

		public Document LoadReport()
		{
			if (document == null)
			{
				if (string.IsNullOrEmpty(documentStream))
				{
					throw new InvalidOperationException("The slot holds no report.");
				}
				document = DocumentXml.Read(documentStream);
			}
			return document;
		}

		public void SaveReport(Document report)
		{
			if (report == null)
			{
				throw new ArgumentNullException("report");
			}
			document = report;
			documentStream = null;
			PreparedDocument = null;
		}

		/// <summary>
		/// Makes the slot ready to print: a rendered document is taken as it is, a template is rendered.
		/// </summary>
		public void Prepare()
		{
			Document report = LoadReport();
			PreparedDocument = report.IsRendered ? report : RenderDocument(null);
		}

		public Document RenderDocument(IRenderSite site)
		{
			Document template = LoadReport();
			if (template.IsRendered)
			{
				return template;
			}
			return new ReportRenderer(Manager ?? new ReportManager(), template, site).Render();
		}
	}
}
