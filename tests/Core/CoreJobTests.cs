/*
 * Exercises the core entities and services on a fresh database from the FfDatabase test helper,
 * each test in its own using block so the database is disposed afterwards. Each test creates a
 * company profile first, because customers, number series, VAT settings and documents hang off it,
 * and makes its changes inside Session.ExecTransactionally. Every test that creates an invoice or
 * quote calls StoreLicense first, except the one that checks an invoice is refused without a
 * licence and that nothing of it is stored.
 */
using System;
using System.Linq;
using Alrato.Ff.Core;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Exceptions;
using Alrato.Ff.Core.Services;
using Alrato.Tests.Support;
using Xunit;

namespace Alrato.Tests.Core
{
	/// <summary>
	/// The core jobs on a new .ffen database, through FirebirdDataConnection and the entities.
	/// </summary>
	public class CoreJobTests
	{
		[Fact]
		public void NewDatabaseIsReopenedWithItsDataAndVersion()
		{
			using (var db = new FfDatabase())
			{
				// A new file reports itself as created and already at the current version.
				Assert.True(db.Connection.DatabaseWasCreated);
				Assert.Equal(DataConnectionBase.CurrentVersion, db.Connection.GetDatabaseVersion());
				db.CreateCompanyProfile("Reopen Ltd");
				db.Close();

				// On reopening the same file, DatabaseWasCreated and DatabaseWasUpdated must both
				// be false. The profile saved before Close must come back with its invoice series
				// still at its first number.
				db.Open();
				Assert.False(db.Connection.DatabaseWasCreated);
				Assert.False(db.Connection.DatabaseWasUpdated);
				Assert.Equal(DataConnectionBase.CurrentVersion, db.Connection.GetDatabaseVersion());
				// Single also proves the reopened file holds exactly one company profile.
				var profile = (CompanyProfile)db.Session.CreateQuery("Select CompanyProfile").Execute().Cast<CompanyProfile>().Single();
				Assert.Equal("Reopen Ltd", profile.Name);
				Assert.Equal(10001, profile.InvoiceOptions.NumberSeries.NextNumber);
			}
		}

		[Fact]
		public void CompanyProfileGetsTheSeriesAndVatOfItsCountry()
		{
			using (var db = new FfDatabase())
			{
				CompanyProfile profile = db.CreateCompanyProfile("Series Ltd");
				Country uk = db.Service<LocalizationService>().UnitedKingdom;

				Assert.Same(uk, profile.Country);
				Assert.Equal("GBP", profile.BaseCurrency.IsoCode);
				// Maps each series usage to its next number; ToDictionary throws on a repeated
				// usage, so each usage may appear only once among the profile's series.
				var series = profile.NumberSeries.Cast<NumberSeries>().ToDictionary(s => s.Usage, s => s.NextNumber);
				Assert.Equal(10001, series[NumberSeriesType.Customer]);
				Assert.Equal(10001, series[NumberSeriesType.Invoice]);
				Assert.Equal(20001, series[NumberSeriesType.CreditNote]);
				Assert.Equal(30001, series[NumberSeriesType.Quote]);
				Assert.Equal(1, series[NumberSeriesType.Payment]);

				// Names and rates are sorted before comparing, so the test does not depend on the
				// order the collections return them in.
				Assert.Equal(new[] { "Exempt from VAT", "Standard VAT" }, uk.VatZones.Cast<VatZone>().Select(z => z.Name).OrderBy(n => n));
				Assert.Equal(new[] { "None", "Normal", "Reduced" }, uk.VatGroups.Cast<VatGroup>().Select(g => g.Name).OrderBy(n => n));
				Assert.Equal(new[] { 0m, 0.05m, 0.175m, 0.2m }, uk.VatCodes.Cast<VatCode>().Select(c => c.Rate).OrderBy(r => r));

				// The profile's sales options use the country's default zone and group, the same
				// objects rather than copies, as Assert.Same checks.
				Assert.Same(uk.DefaultVatZone, profile.SalesDocumentOptions.VatZone);
				Assert.Same(uk.DefaultVatGroup, profile.SalesDocumentOptions.VatGroup);
				Assert.Equal("Standard VAT", profile.SalesDocumentOptions.VatZone.Name);
				Assert.Equal("Normal", profile.SalesDocumentOptions.VatGroup.Name);
				// GetCode resolves the default zone and group to a code for today's date. Its 0.2
				// rate is the one the Normal group pays in the invoice test below.
				Assert.Equal(0.2m, db.Service<VatService>().GetCode(uk.DefaultVatZone, uk.DefaultVatGroup, DateTime.Today, false).Rate);
			}
		}

		[Fact]
		public void CustomersTakeTheirNumbersFromTheSeries()
		{
			using (var db = new FfDatabase())
			{
				CompanyProfile profile = db.CreateCompanyProfile("Customers Ltd");
				Customer first = null, second = null;
				// Both customers are made in one transaction. They take consecutive numbers from
				// the customer series, and PeekCustomerNumber afterwards reports the next number
				// without using it.
				db.Session.ExecTransactionally(delegate {
					first = db.Service<CreationService>().Customer(profile, "First Customer");
					second = db.Service<CreationService>().Customer(profile, "Second Customer");
				});

				Assert.Equal(10001, first.Number);
				Assert.Equal(10002, second.Number);
				Assert.Equal(10003, profile.CustomerNumberSeries.PeekCustomerNumber());
			}
		}

		[Fact]
		public void InvoiceWithoutLicenceIsRefused()
		{
			using (var db = new FfDatabase())
			{
				CompanyProfile profile = db.CreateCompanyProfile("Unlicensed Ltd");

				// Creating an invoice with no stored licence must throw
				// ValidLicenseNotFoundException out of ExecTransactionally. The count afterwards
				// shows that no invoice from the failed transaction was kept.
				Assert.Throws<ValidLicenseNotFoundException>(() =>
					db.Session.ExecTransactionally(delegate {
						db.Session.CreateObject(typeof(Invoice), profile, profile.InvoiceOptions.NumberSeries);
					}));
				Assert.Equal(0, db.Session.CreateQuery("Select Invoice").ExecuteCount());
			}
		}

		[Fact]
		public void LicensedInvoiceWithTwoVatRatesHasItsTotalsAndIsClosedByAPayment()
		{
			using (var db = new FfDatabase())
			{
				CompanyProfile profile = db.CreateCompanyProfile("Licensed Ltd");
				var create = db.Service<CreationService>();
				Country uk = profile.Country;
				VatGroup normal = uk.VatGroups.Cast<VatGroup>().Single(g => g.Name == "Normal");
				VatGroup reduced = uk.VatGroups.Cast<VatGroup>().Single(g => g.Name == "Reduced");
				Invoice invoice = null;
				Customer customer = null;
				// The licence is stored before the transaction that creates the invoice.
				db.StoreLicense(profile);
				db.Session.ExecTransactionally(delegate {
					customer = create.Customer(profile, "Paying Customer");
					invoice = (Invoice)db.Session.CreateObject(typeof(Invoice), profile, profile.InvoiceOptions.NumberSeries);
					invoice.Customer = customer;
					SalesItem a = invoice.AppendNewItem();
					a.Description = "Consulting";
					a.Quantity = 2;
					a.UnitPrice = 100m;
					a.VatGroup = normal;
					SalesItem b = invoice.AppendNewItem();
					b.Description = "Books";
					b.Quantity = 3;
					b.UnitPrice = 10m;
					b.VatGroup = reduced;
				});

				// Net is 2 × 100 + 3 × 10 = 230. The VAT of 41.5 fits 200 at 0.2 plus 30 at 0.05,
				// that is 40 + 1.5. Gross is 230 + 41.5 = 271.5.
				Assert.Equal(230m, invoice.NetTotal);
				Assert.Equal(41.5m, invoice.VatTotal);
				Assert.Equal(271.5m, invoice.GrossTotal);

				var accounts = db.Service<AccountService>();
				// The invoice is set to Sent before its account entry is checked as open and as
				// the only open entry of its customer.
				db.Session.ExecTransactionally(delegate { invoice.SetStatus(DocumentStatus.Sent); });
				Assert.Equal(AccountEntryStatus.Open, invoice.AccountStatus);
				Assert.Same(invoice, accounts.GetOpenEntries(customer).Single());

				db.Session.ExecTransactionally(delegate {
					// A payment of exactly the gross total is closed against the invoice, after
					// which the customer has no open entries.
					Payment payment = create.Payment(customer, DateTime.Today, invoice.GrossTotal);
					accounts.CloseEntries(new IAccountEntry[] { invoice, payment }, false);
				});
				Assert.Equal(AccountEntryStatus.Closed, invoice.AccountStatus);
				Assert.Empty(accounts.GetOpenEntries(customer));
			}
		}

		[Fact]
		public void InvoiceTakesTheVatZoneAndMessageOfTheCustomerItIsGiven()
		{
			using (var db = new FfDatabase())
			{
				CompanyProfile profile = db.CreateCompanyProfile("Rules Ltd");
				VatZone exempt = profile.Country.VatZones.Cast<VatZone>().Single(z => z.Name == "Exempt from VAT");
				db.StoreLicense(profile);
				Invoice invoice = null;
				// The customer's own zone and message are set before the customer is given to the
				// invoice. The invoice then carries the customer's exempt zone and message instead
				// of the profile's Message1.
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
					// Marking the new quote Won must keep QuoteStatus at Won and also give the
					// document the Sent status, as the asserts below require.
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

				// Making a price list its own base must throw CircularBasedOnException, and
				// BasedOn is still null afterwards, so the refused change was not kept.
				Assert.Throws<CircularBasedOnException>(() => db.Session.ExecTransactionally(delegate { list.BasedOn = list; }));
				Assert.Null(list.BasedOn);
			}
		}
	}
}
