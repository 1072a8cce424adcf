/*
 * Renders invoices through ReportingService and converts each rendering to PDF with
 * ReportingUtils.GetPdf. The words are then read back with PdfPig to check what the printed pages
 * carry. CreateInvoice makes an invoice with a new customer and two item lines in one transaction.
 * Both tests store a licence for the profile before rendering.
 */
using System;
using System.Linq;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Reporting;
using Alrato.Ff.Core.Services;
using Alrato.Tests.Support;
using UglyToad.PdfPig;
using Xunit;

namespace Alrato.Tests.Reports
{
	/// <summary>
	/// Documents and journals rendered through ReportingService and exported as PDF.
	/// </summary>
	public class ReportJobTests
	{
		static Invoice CreateInvoice(FfDatabase db, CompanyProfile profile, string customerName, string firstItem, string secondItem)
		{
			var create = db.Service<CreationService>();
			Invoice invoice = null;
			db.Session.ExecTransactionally(delegate {
				invoice = (Invoice)db.Session.CreateObject(typeof(Invoice), profile, profile.InvoiceOptions.NumberSeries);
				invoice.Customer = create.Customer(profile, customerName);
				SalesItem a = invoice.AppendNewItem();
				a.Description = firstItem;
				// The two lines come to 2 × 100 and 3 × 10, which is 230 net. The test reads the
				// gross total from the invoice rather than working it out.
				a.Quantity = 2;
				a.UnitPrice = 100m;
				SalesItem b = invoice.AppendNewItem();
				b.Description = secondItem;
				b.Quantity = 3;
				b.UnitPrice = 10m;
			});
			return invoice;
		}

		/// <summary>The words of every page of the PDF, one space between them.</summary>
		static string PdfText(byte[] pdf)
		{
			// Words are joined with single spaces, so a multi-word value such as a customer name
			// is found only if its words come out in order and next to each other.
			using (PdfDocument document = PdfDocument.Open(pdf))
				return string.Join(" ", document.GetPages().SelectMany(p => p.GetWords()).Select(w => w.Text));
		}

		[Fact]
		public void InvoiceExportedAsPdfCarriesNumberCustomerItemsAndTotal()
		{
			using (var db = new FfDatabase())
			{
				CompanyProfile profile = db.CreateCompanyProfile("Printing Ltd");
				db.StoreLicense(profile);
				Invoice invoice = CreateInvoice(db, profile, "Harbour Bakery", "Consulting hours", "Reference books");

				byte[] pdf = ReportingUtils.GetPdf(db.Service<ReportingService>().RenderDocument(invoice));

				// A PDF file begins with the four ASCII bytes "%PDF".
				Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(pdf, 0, 4));
				string text = PdfText(pdf);
				Assert.Contains(invoice.Number.ToString(), text);
				Assert.Contains("Harbour Bakery", text);
				Assert.Contains("Consulting hours", text);
				Assert.Contains("Reference books", text);
				// N2 gives two decimals with group separators under the current culture, and that
				// text must appear exactly in the printed page.
				Assert.Contains(invoice.GrossTotal.ToString("N2"), text);
			}
		}

		[Fact]
		public void DocumentsJournalListsBothInvoices()
		{
			using (var db = new FfDatabase())
			{
				CompanyProfile profile = db.CreateCompanyProfile("Journal Ltd");
				db.StoreLicense(profile);
				Invoice first = CreateInvoice(db, profile, "Harbour Bakery", "Bread", "Flour");
				Invoice second = CreateInvoice(db, profile, "Mill Garage", "Tyres", "Oil");

				// Both invoices go into one journal rendering. Each is then looked for by its Name
				// and by its customer's name.
				var report = db.Service<ReportingService>().RenderDocumentsReport(new System.Collections.Generic.List<Document> { first, second });
				string text = PdfText(ReportingUtils.GetPdf(report));

				Assert.Contains(first.Name, text);
				Assert.Contains("Harbour Bakery", text);
				Assert.Contains(second.Name, text);
				Assert.Contains("Mill Garage", text);
			}
		}
	}
}
