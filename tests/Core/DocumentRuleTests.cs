using System.Linq;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Exceptions;
using Alrato.Ff.Core.Services;
using Alrato.Tests.Support;
using Xunit;

namespace Alrato.Tests.Core
{
	/// <summary>
	/// The entity rules that the document editors rest on: what a new customer brings to a document,
	/// the quote's own status, and price lists based on one another.
	/// </summary>
	public class DocumentRuleTests
	{
		[Fact]
		public void InvoiceTakesTheVatZoneAndMessageOfTheCustomerItIsGiven()
		{
			using (var db = new FfDatabase())
			{
				CompanyProfile profile = db.CreateCompanyProfile("Rules Ltd");
				VatZone exempt = profile.Country.VatZones.Cast<VatZone>().Single(z => z.Name == "Exempt from VAT");
				db.StoreLicense(profile);
				Invoice invoice = null;
				db.Session.ExecTransactionally(delegate {
					profile.InvoiceOptions.Message1 = "Thank you";
					Customer customer = db.Service<CreationService>().Customer(profile, "Abroad Customer");
					customer.SalesDocumentOptions.VatZone = exempt;
					customer.InvoiceOptions.Message1 = "Export, no VAT";
					invoice = (Invoice)db.Session.CreateObject(typeof(Invoice), profile, profile.InvoiceOptions.NumberSeries);
					invoice.Customer = customer;
				});

				Assert.Same(exempt, invoice.VatZone);
				Assert.Equal("Export, no VAT", invoice.Message1);
			}
		}

		[Fact]
		public void DraftQuoteMarkedWonStaysWon()
		{
			using (var db = new FfDatabase())
			{
				CompanyProfile profile = db.CreateCompanyProfile("Quotes Ltd");
				db.StoreLicense(profile);
				Quote quote = null;
				db.Session.ExecTransactionally(delegate {
					quote = db.Service<CreationService>().Quote(profile);
					quote.Customer = db.Service<CreationService>().Customer(profile, "Buyer");
					quote.QuoteStatus = QuotesStatus.Won;
				});

				Assert.Equal(QuotesStatus.Won, quote.QuoteStatus);
				Assert.Equal(DocumentStatus.Sent, quote.Status);
			}
		}

		[Fact]
		public void PriceListBasedOnItselfIsRefused()
		{
			using (var db = new FfDatabase())
			{
				PriceList list = db.CreateCompanyProfile("Prices Ltd").SalesDocumentOptions.PriceList;

				Assert.Throws<CircularBasedOnException>(() => db.Session.ExecTransactionally(delegate { list.BasedOn = list; }));
				Assert.Null(list.BasedOn);
			}
		}
	}
}
