using System;
using System.Collections.Generic;
using System.Drawing;
using DataObjects.NET;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Reporting;
using ReportDocument = PerpetuumSoft.Reporting.DOM.Document;

namespace Alrato.Ff.Core.Services
{
	/// <summary>
	/// Encapsulates reporting service functionality, and provides information required
	/// to display reports.
	/// </summary>
	public abstract class ReportingService : DataService
	{
		/// <summary>
		/// Each converter widens a list element to Voucher for the shared journal renderer. The
		/// interface casts throw InvalidCastException if an entry is not a Voucher.
		/// </summary>
		private static Converter<ITurnoverEntry, Voucher> itemTurnoverEntryConverter = delegate(ITurnoverEntry i) { return (Voucher) i; };
		private static Converter<Document, Voucher> itemDocumentConverter = delegate(Document i) { return i; };
		private static Converter<Document, Voucher> itemQuoteConverter = delegate(Document i) { return i; };
		private static Converter<IAccountEntry, Voucher> itemAccountEntryConverter = delegate(IAccountEntry i) { return (Voucher) i; };

		/// <summary>
		/// Gets the current template to be used when rendering templates
		/// </summary>
		/// <value>The current template.</value>
		public static ITemplateSource TemplateSource { get; set; }

		/// <summary>
		/// Called when [create].
		/// </summary>
		protected override void OnCreate()
		{
			// Every render method reads the static TemplateSource, so creation fails early instead
			// of on the first report.
			base.OnCreate();
			if (TemplateSource == null)
			{
				throw new InvalidOperationException("TemplateSource is not set");
			}
		}

		/// <summary>
		/// Renders the document using its default template.
		/// </summary>
		/// <param name="document">The document.</param>
		/// <returns></returns>
		public virtual ReportDocument RenderDocument(Document document)
		{
			if (document == null)
			{
				throw new ArgumentNullException("document");
			}
            // The default template for this document is chosen by the template source. A null
            // result is rejected by the overload below.
            return RenderDocument(document, TemplateSource.GetDefaultTemplate(document));
		}

		/// <summary>
		/// Renders the document using the provided template.
		/// </summary>
		/// <param name="document">The document.</param>
		/// <param name="template">The template.</param>
		/// <returns></returns>
		public virtual ReportDocument RenderDocument(Document document, ReportDocument template)
		{
			if (document == null)
			{
				throw new ArgumentNullException("document");
			}
			if (template == null)
			{
				throw new ArgumentNullException("template");
			}

			// The context is disposed once rendering returns, so the returned report must not
			// depend on it staying open.
			using (DocumentReportContext context = new DocumentReportContext(document, template))
			{
				return context.RenderDocument();
			}
		}

		/// <summary>
		/// Renders the turnover report.
		/// </summary>
		/// <param name="documents">The list of documents.</param>
		public virtual ReportDocument RenderTurnoverReport(List<ITurnoverEntry> documents)
		{
			if (documents == null)
			{
				throw new ArgumentNullException("documents");
			}
			return RenderJournalReport(TemplateSource.GetDefaultTurnoverTemplate(), documents.ConvertAll(itemTurnoverEntryConverter));
		}

		
		/// <summary>
		/// Renders the documents report.
		/// </summary>
		/// <param name="documents">The list of documents.</param>
		public virtual ReportDocument RenderDocumentsReport(List<Document> documents)
		{
			if (documents == null)
			{
				throw new ArgumentNullException("documents");
			}
			return RenderJournalReport(TemplateSource.GetDefaultDocumentsTemplate(), documents.ConvertAll(itemDocumentConverter));
		}

		public virtual ReportDocument RenderQuotesReport(List<Document> documents)
		{
			if (documents == null)
			{
				throw new ArgumentNullException("documents");
			}
			return RenderJournalReport(TemplateSource.GetDefaultQuotesTemplate(), documents.ConvertAll(itemQuoteConverter));
		}

		/// <summary>
		/// Renders the account report.
		/// </summary>
		/// <param name="accountEntries">The list of account entries.</param>
		public virtual ReportDocument RenderAccountReport(List<IAccountEntry> accountEntries)
		{
			if (accountEntries == null)
			{
				throw new ArgumentNullException("accountEntries");
			}
			return RenderJournalReport(TemplateSource.GetDefaultAccountTemplate(), accountEntries.ConvertAll(itemAccountEntryConverter));
		}

		/// <summary>
		/// Renders the journal report.
		/// </summary>
		/// <param name="template">The template.</param>
		/// <param name="vouchers">The vouchers.</param>
		/// <returns></returns>
		public virtual ReportDocument RenderJournalReport(ReportDocument template, List<Voucher> vouchers)
		{
			if (template == null)
			{
				throw new ArgumentNullException("template");
			}
			// An empty list is rejected along with null because the company profile is taken from
			// the first voucher.
			if ((vouchers == null) || (vouchers.Count == 0))
			{
				throw new ArgumentNullException("vouchers");
			}

			// All vouchers are rendered under the first voucher's company profile. Mixed profiles
			// are not checked.
			using (JournalReportContext context = new JournalReportContext(template, vouchers[0].CompanyProfile, vouchers))
			{
				return context.RenderDocument();
			}
		}

		/// <summary>
		/// Renders the chart report.
		/// </summary>
		/// <param name="template">The template.</param>
		/// <param name="companyProfile">The company profile.</param>
		/// <param name="header">The header.</param>
		/// <param name="body">The body.</param>
		/// <param name="chart">The chart.</param>
		public virtual ReportDocument RenderChartReport(ReportDocument template, CompanyProfile companyProfile, string header, string body, Image chart)
		{
			if (template == null)
			{
				throw new ArgumentNullException("template");
			}
			// Header, body and company profile may be null; only the template and the chart image
			// are required.
			if (chart == null)
			{
				throw new ArgumentNullException("chart");
			}

			using (ChartReportContext context = new ChartReportContext(template, companyProfile, header, body, chart))
			{
				return context.RenderDocument();
			}
		}
	}
}
