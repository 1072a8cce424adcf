/*
 * Drives the invoice editor end to end through a DocumentsWindow. Each test builds a fresh
 * FfDatabase and a Company, opens the main window and makes an invoice by clicking tools and
 * typing into the item grid as a user would. It then checks both what the editor shows and what
 * the session stores, reading stored objects inside ExecTransactionally. MakeInvoice always makes
 * the same two lines, so the totals of 400 net, 35 VAT and 435 gross are fixed and several tests
 * reuse them.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Alrato.Ff.App.UI.Documents;
using Alrato.Ff.App.UI.Products;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Exceptions;
using Alrato.Ff.Core.Services;
using Alrato.Tests.Support;
using Xunit;

namespace Alrato.Tests.Documents
{
	/// <summary>
	/// The invoice editor (InvoiceControl with its InvoiceController) in the Documents area
	/// of the program's main window, on a test database, used through its tools, choosers and grid.
	/// </summary>
	public class InvoiceTests
	{
		/// <summary>A company (with the test's licence when licensed), a customer with an address and a product.</summary>
		sealed class Company
		{
			/// <summary>
			/// Set by the constructor, so tests can choose the customer, address and product in the
			/// editor's choosers and compare the stored references.
			/// </summary>
			public CompanyProfile Profile;
			public Customer Customer;
			public Address Address;
			public Product Product;

			/// <summary>
			/// With licensed false no licence is stored, which makes the new invoice fail in the
			/// licence test. The product is in the Normal VAT group and gets no price, so
			/// MakeInvoice types one.
			/// </summary>
			public Company(FfDatabase db, bool licensed)
			{
				Profile = db.CreateCompanyProfile("Documents Ltd");
				if (licensed)
					db.StoreLicense(Profile);
				db.Session.ExecTransactionally(delegate {
					var create = db.Service<CreationService>();
					Customer = create.Customer(Profile, "Alice Ltd");
					Address = create.Address(Customer.Addresses, "1 High Street", null, null, "London", "N1 1AA", "United Kingdom", Profile.Country.DefaultVatZone);
					Product = create.Product(Profile, "P1");
					Product.Description = "Widget";
					Product.VatGroup = Profile.Country.VatGroups.Cast<VatGroup>().Single(g => g.Name == "Normal");
				});
			}
		}

		/// <summary>
		/// The items control also holds a product search list with a grid of its own. Skipping
		/// every grid inside that list leaves the document's item grid.
		/// </summary>
		static DataGridView ItemGrid(InvoiceControl view)
		{
			var items = DocumentsWindow.Find<ItemsControl>(view, "items");
			var list = DocumentsWindow.Find<ProductSearchListControl>(items, "productList");
			return DocumentsWindow.Descendants(items).OfType<DataGridView>().First(g => !DocumentsWindow.Descendants(list).Contains(g));
		}

		/// <summary>Types text into the cell as into its editor (a list cell: chooses the entry) and leaves it.</summary>
		static void Type(DataGridView grid, int row, string column, string text)
		{
			grid.CurrentCell = grid.Rows[row].Cells[column];
			// A read-only grid refuses to begin an edit. Returning quietly lets the locked-invoice
			// test type into it and then check that nothing changed.
			if (!grid.BeginEdit(true))
				return;
			var list = grid.EditingControl as ComboBox;
			if (list != null)
				list.SelectedIndex = list.FindStringExact(text);
			else
				grid.EditingControl.Text = text;
			// Marking the cell dirty before EndEdit makes the grid commit the editor's value to
			// the bound line.
			grid.NotifyCurrentCellDirty(true);
			grid.EndEdit();
			DocumentsWindow.Wait(50);
		}

		static decimal? Amount(Control view, string name)
		{
			return DocumentsWindow.Find<AmountEditor>(view, name).Amount;
		}

		/// <summary>
		/// New invoice for the customer: a product line (2 x 50.00, normal VAT 20 %) from the product
		/// list and a line typed by hand (3 x 100.00, reduced VAT 5 %).
		/// </summary>
		static Invoice MakeInvoice(DocumentsWindow window, Company company)
		{
			InvoiceControl view = window.Invoice;
			// The click goes through the message loop, so the new-document window opens and the
			// window's timer confirms it. The new invoice then is the controller's selected
			// object.
			DocumentsWindow.Click(DocumentsWindow.Tool(view, "NewObject"));
			var invoice = (Invoice) window.Documents.InvoiceController.SelectedObject;
			Assert.NotNull(invoice);
			// The customer as its chooser's list sets it, then its address.
			view.CustomerChooser.SetCustomer(company.Customer);
			view.AddressChooser.Use(company.Address);
			DocumentsWindow.Wait(200);

			var items = DocumentsWindow.Find<ItemsControl>(view, "items");
			DocumentsWindow.Click(DocumentsWindow.Tool(items, "AddProducts"));
			var list = DocumentsWindow.Find<ProductSearchListControl>(items, "productList");
			list.SelectedProduct = company.Product;
			DocumentsWindow.Find<AmountEditor>(items, "addProductQuantity").Value = 2m;
			DocumentsWindow.Find<Button>(items, "addProduct").PerformClick();
			DocumentsWindow.Wait(200);

			DataGridView grid = ItemGrid(view);
			// The product has no price in this company, so 50 is typed into row 0. That gives 2 x
			// 50.00 = 100.00 net and 20.00 VAT at 20 %.
			Type(grid, 0, "UnitPrice", "50");
			// The last row is the grid's empty new row, where the hand-typed line starts. That
			// gives 3 x 100.00 = 300.00 net and 15.00 VAT at 5 %.
			int row = grid.Rows.Count - 1;
			Type(grid, row, "Description", "Consulting");
			Type(grid, row, "Quantity", "3");
			Type(grid, row, "UnitPrice", "100");
			Type(grid, row, "VatGroupId", "Reduced");
			// Moving to another row makes the grid keep the typed row, and the wait lets the
			// totals update.
			grid.CurrentCell = grid.Rows[0].Cells["Description"];
			DocumentsWindow.Wait(300);
			return invoice;
		}

		static void AssertTotals(InvoiceControl view)
		{
			// 100 + 300 = 400 net, 20 + 15 = 35 VAT, 400 + 35 = 435 gross.
			Assert.Equal(400m, Amount(view, "netTotal"));
			Assert.Equal(35m, Amount(view, "vatTotal"));
			Assert.Equal(435m, Amount(view, "grossTotal"));
			// Columns 1 and 2 of each VAT summary row hold its net and VAT amounts. Sorting the
			// texts makes the check independent of the row order.
			var vat = DocumentsWindow.Find<ListView>(view, "list").Items.Cast<ListViewItem>()
				.Select(i => i.SubItems[1].Text + "/" + i.SubItems[2].Text).OrderBy(t => t).ToList();
			Assert.Equal(new[] { "£100.00/£20.00", "£300.00/£15.00" }, vat);
		}

		[Fact]
		public void InvoiceWithTwoVatRatesShowsTotalsAndIsKept()
		{
			using (var db = new FfDatabase()) {
				var company = new Company(db, true);
				long id;
				using (var window = new DocumentsWindow(db)) {
					id = MakeInvoice(window, company).ID;
					// Rows.Count includes the empty new row, hence the minus one for the two
					// lines.
					Assert.Equal(2, ItemGrid(window.Invoice).Rows.Count - 1);
					AssertTotals(window.Invoice);
				}
				// Reopened: the program opens the invoice chosen last.
				db.Close();
				db.Open();
				using (var window = new DocumentsWindow(db)) {
					var invoice = (Invoice) window.Documents.InvoiceController.SelectedObject;
					Assert.Equal(id, invoice.ID);
					db.Session.ExecTransactionally(delegate { Assert.Equal("Alice Ltd", invoice.Customer.Name); });
					Assert.Equal(2, ItemGrid(window.Invoice).Rows.Count - 1);
					AssertTotals(window.Invoice);
				}
			}
		}

		[Fact]
		public void CreditNoteCarriesTheLinesWithTheOppositeSign()
		{
			using (var db = new FfDatabase()) {
				var company = new Company(db, true);
				using (var window = new DocumentsWindow(db)) {
					Invoice invoice = MakeInvoice(window, company);
					DocumentsWindow.Click(DocumentsWindow.Tool(window.Invoice, "CreateCreditNote"));
					DocumentsWindow.Wait(500);
					db.Session.ExecTransactionally(delegate {
						CreditNote credit = db.Session.CreateQuery("Select CreditNote").Execute().Cast<CreditNote>().Single();
						Func<ItemsDocument, string[]> lines = d => d.SortedItems.Cast<SalesItem>()
							.Select(i => i.Description + " " + i.Quantity + " x " + i.UnitPrice + " " + i.VatGroup.Name).ToArray();
						// Descriptions, quantities, prices and VAT groups are the same in both.
						// The opposite sign shows only in the account amounts, 435 and -435.
						Assert.Equal(lines(invoice), lines(credit));
						Assert.Equal(435m, invoice.AccountAmount);
						Assert.Equal(-435m, credit.AccountAmount);
					});
				}
			}
		}

		[Fact]
		public void SentInvoiceIsLockedAndRefusesEditsButIsCancelled()
		{
			using (var db = new FfDatabase()) {
				var company = new Company(db, true);
				using (var window = new DocumentsWindow(db)) {
					Invoice invoice = MakeInvoice(window, company);
					InvoiceControl view = window.Invoice;
					// A status chosen, confirmed as the controller asks.
					var status = DocumentsWindow.Find<ComboBox>(view, "status");
					Action<DocumentStatus> setStatus = value => {
						// Each message box shown while the status changes is answered Yes.
						// Afterwards answering is switched off, so later boxes are just closed.
						window.Answer = text => "Yes";
						status.SelectedItem = status.Items.Cast<Alrato.Ff.App.UI.Settings.BoundControlBase.Choice>().Single(c => Equals(c.Value, value));
						DocumentsWindow.Wait(300);
						window.Answer = null;
					};
					setStatus(DocumentStatus.Sent);
					db.Session.ExecTransactionally(delegate { Assert.True(invoice.IsLocked); });
					Assert.True(DocumentsWindow.Find<Label>(view, "infoBar").Visible);
					Assert.False(DocumentsWindow.Find<Control>(view, "customerReference").Enabled);

					DataGridView grid = ItemGrid(view);
					Assert.True(grid.ReadOnly);
					// Here Type changes nothing, because BeginEdit fails on the read-only grid.
					// The gross total and the stored lines confirm that the quantity stays 2.
					Type(grid, 0, "Quantity", "7");
					grid.CurrentCell = grid.Rows[1].Cells["Description"];
					DocumentsWindow.Wait(200);
					Assert.Equal(435m, Amount(view, "grossTotal"));
					db.Session.ExecTransactionally(delegate {
						Assert.Equal(2m, invoice.SortedItems.Cast<SalesItem>().First().Quantity);
						Assert.Equal(2, invoice.Items.Count);
					});

					// Cancelled: its account entry is cancelled with it.
					setStatus(DocumentStatus.Cancelled);
					db.Session.ExecTransactionally(delegate {
						Assert.Equal(DocumentStatus.Cancelled, invoice.Status);
						Assert.Equal(AccountEntryStatus.Cancelled, invoice.AccountStatus);
					});
				}
			}
		}

		[Fact]
		public void NewInvoiceWithoutLicenceShowsTheLicenceError()
		{
			using (var db = new FfDatabase()) {
				var company = new Company(db, false);
				using (var window = new DocumentsWindow(db)) {
					// Start-up may already have recorded message boxes. Clearing them leaves only
					// what the click shows.
					window.MessageBoxes.Clear();
					DocumentsWindow.Click(DocumentsWindow.Tool(window.Invoice, "NewObject"));
					// The expected text comes from the same exception type, built for the same
					// profile, so it follows the program's own message.
					string expected = new ValidLicenseNotFoundException(company.Profile).Message;
					DocumentsWindow.WaitFor(() => window.MessageBoxes.Count > 0, 5000);
					// The new-document window still opened and was confirmed before the licence
					// check refused the invoice.
					Assert.Equal(Alrato.Ff.App.Logic.Properties.Resources.NewInvoiceText, window.NewDocumentCaption);
					// Message boxes are recorded as caption, ": " and text, so only the end is
					// compared.
					Assert.Contains(window.MessageBoxes, m => m.EndsWith(": " + expected));
					Assert.Null(window.Documents.InvoiceController.SelectedObject);
					db.Session.ExecTransactionally(delegate {
						Assert.Equal(0, db.Session.CreateQuery("Select Invoice").Execute().Count);
					});
				}
			}
		}
	}
}
