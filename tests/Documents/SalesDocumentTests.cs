/*
 * Exercises the quote, sales-order, delivery-note and reminder editors through a DocumentsWindow.
 * Each test runs on a fresh Fixture holding an FfDatabase and a licensed Company whose product is
 * priced at 50 in the price list. Page switches the Documents area to an editor, FillNewDocument
 * makes a document there as a user would, and Lines renders stored lines as text. That text is
 * compared with fixed strings, or between a source document and the document made from it. The
 * reminder test instead stores sent invoices through the Fixture and checks what the reminder
 * editor shows.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Alrato.Ff.App.UI.Documents;
using Alrato.Ff.App.UI.Products;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Services;
using Alrato.Tests.Support;
using Xunit;

namespace Alrato.Tests.Documents
{
	/// <summary>
	/// The quote, sales order, delivery note and reminder editors in the Documents area of
	/// the program's main window, on a test database, used through their tools, choosers and grids.
	/// </summary>
	public class SalesDocumentTests
	{
		/// <summary>A company with the test's licence, a customer with an address and a product (50.00 in its price list).</summary>
		sealed class Company
		{
			/// <summary>
			/// Set by the constructor. Unlike in the invoice tests, the company always gets a
			/// licence.
			/// </summary>
			public CompanyProfile Profile;
			public Customer Customer;
			public Address Address;
			public Product Product;

			public Company(FfDatabase db)
			{
				Profile = db.CreateCompanyProfile("Documents Ltd");
				db.StoreLicense(Profile);
				db.Session.ExecTransactionally(delegate {
					var create = db.Service<CreationService>();
					Customer = create.Customer(Profile, "Alice Ltd");
					Address = create.Address(Customer.Addresses, "1 High Street", null, null, "London", "N1 1AA", "United Kingdom", Profile.Country.DefaultVatZone);
					Product = create.Product(Profile, "P1");
					Product.Description = "Widget";
					Product.VatGroup = Profile.Country.VatGroups.Cast<VatGroup>().Single(g => g.Name == "Normal");
					// With this price-list entry, a product line added from the list carries 50
					// without typing, so two widgets render as "Widget 2 x 50 Normal".
					Profile.SalesDocumentOptions.PriceList.GetOrCreatePrice(Product).UnitPrice = 50m;
				});
			}
		}

		/// <summary>Shows the editor of a kind of document by its button in the Documents area.</summary>
		static T Page<T>(DocumentsWindow window, string kind) where T : Control
		{
			// Items of the navigation tool strip are named by document kind, such as "Quote" or
			// "SalesOrder".
			DocumentsWindow.Click(DocumentsWindow.Find<ToolStrip>(window.Documents, "navigation").Items[kind]);
			// Single also checks that the area holds exactly one editor of that type.
			var view = DocumentsWindow.Descendants(window.Documents).OfType<T>().Single();
			Assert.True(view.Visible);
			return view;
		}

		static DataGridView ItemGrid(Control view)
		{
			var items = DocumentsWindow.Find<ItemsControl>(view, "items");
			var list = DocumentsWindow.Find<ProductSearchListControl>(items, "productList");
			// Skips every grid inside the product search list, which has its own, leaving the
			// document's item grid.
			return DocumentsWindow.Descendants(items).OfType<DataGridView>().First(g => !DocumentsWindow.Descendants(list).Contains(g));
		}

		/// <summary>Types text into the cell as into its editor (a list cell: chooses the entry) and leaves it.</summary>
		static void Type(DataGridView grid, int row, string column, string text)
		{
			grid.CurrentCell = grid.Rows[row].Cells[column];
			// Unlike in the invoice tests, a grid that refuses the edit fails the test here, since
			// every grid typed into is meant to be editable.
			Assert.True(grid.BeginEdit(true));
			var list = grid.EditingControl as ComboBox;
			if (list != null)
				list.SelectedIndex = list.FindStringExact(text);
			else
				grid.EditingControl.Text = text;
			// Marking the cell dirty before EndEdit commits the editor's value to the bound line.
			grid.NotifyCurrentCellDirty(true);
			grid.EndEdit();
			DocumentsWindow.Wait(50);
		}

		/// <summary>Goes to the empty last row, so the grid keeps the row left.</summary>
		static void LeaveRow(DataGridView grid)
		{
			// Moving away commits the edited row. The wait lets the change reach the stored
			// document and, for a delivery note, its order line.
			grid.CurrentCell = grid.Rows[grid.Rows.Count - 1].Cells["Description"];
			DocumentsWindow.Wait(300);
		}

		/// <summary>
		/// A new document in the editor for the customer and its address, with the product (its
		/// quantity) from the product list and, when priced, a line typed by hand
		/// (3 x 100.00 of reduced VAT).
		/// </summary>
		static void FillNewDocument(Control view, Company company, decimal quantity, bool priced)
		{
			// Each editor passed in implements IDocumentView, which gives its controller and
			// choosers the same way for every document kind.
			var document = (Alrato.Ff.App.Logic.Documents.IDocumentView) view;
			DocumentsWindow.Click(DocumentsWindow.Tool(view, "NewObject"));
			Assert.NotNull(document.Controller.SelectedObject);
			document.CustomerChooser.SetCustomer(company.Customer);
			document.AddressChooser.Use(company.Address);
			DocumentsWindow.Wait(200);

			var items = DocumentsWindow.Find<ItemsControl>(view, "items");
			DocumentsWindow.Click(DocumentsWindow.Tool(items, "AddProducts"));
			DocumentsWindow.Find<ProductSearchListControl>(items, "productList").SelectedProduct = company.Product;
			// The line is added with this quantity at the price-list price of 50.
			DocumentsWindow.Find<AmountEditor>(items, "addProductQuantity").Value = quantity;
			DocumentsWindow.Find<Button>(items, "addProduct").PerformClick();
			DocumentsWindow.Wait(200);

			DataGridView grid = ItemGrid(view);
			// An unpriced document keeps only the product line, so the order and its delivery note
			// have one line each.
			if (priced) {
				int row = grid.Rows.Count - 1;
				Type(grid, row, "Description", "Consulting");
				Type(grid, row, "Quantity", "3");
				Type(grid, row, "UnitPrice", "100");
				Type(grid, row, "VatGroupId", "Reduced");
			}
			// Leaving for row 0 commits the last typed row.
			grid.CurrentCell = grid.Rows[0].Cells["Description"];
			DocumentsWindow.Wait(300);
		}

		static string[] Lines(ItemsDocument document)
		{
			// Only sales items have a price and VAT group. Other items, such as delivery note
			// lines, render description and quantity alone, e.g. "Widget 6".
			return document.SortedItems.Cast<Item>().Select(i => i.Description + " " + i.Quantity
				+ (i is SalesItem ? " x " + ((SalesItem) i).UnitPrice + " " + ((SalesItem) i).VatGroup.Name : string.Empty)).ToArray();
		}

		[Fact]
		public void QuoteMarkedWonBecomesAnInvoiceWithItsLines()
		{
			using (var db = new Fixture()) {
				using (var window = new DocumentsWindow(db.Db)) {
					var view = Page<QuoteControl>(window, "Quote");
					// At the shell's own size the last header field and the VAT list's columns are in view.
					var header = DocumentsWindow.Find<TableLayoutPanel>(view, "header");
					var terms = DocumentsWindow.Find<Control>(view, "paymentTerms");
					// The field's screen rectangle, brought into the header's coordinates, must
					// lie within the header's client area, so the field isn't clipped at the
					// shell's size.
					Assert.True(header.ClientRectangle.Contains(header.RectangleToClient(terms.RectangleToScreen(terms.ClientRectangle))));
					var vatList = DocumentsWindow.Find<ListView>(DocumentsWindow.Find<Control>(view, "vatSummary"), "list");
					// The summed column widths must fit the list's client width, so no column is
					// cut off.
					Assert.True(vatList.Columns.Cast<ColumnHeader>().Sum(c => c.Width) <= vatList.ClientSize.Width);
					FillNewDocument(view, db.Company, 2m, true);
					var quote = (Quote) view.Controller.SelectedObject;

					// Open (sent to the customer), then won, each confirmed as the controller asks.
					window.Answer = text => "Yes";
					var status = DocumentsWindow.Find<ComboBox>(view, "quoteStatus");
					// The quote goes through Open before Won, and each change is committed and
					// confirmed before the next.
					foreach (QuotesStatus value in new[] { QuotesStatus.Open, QuotesStatus.Won }) {
						status.SelectedItem = status.Items.Cast<Alrato.Ff.App.UI.Settings.BoundControlBase.Choice>().Single(c => Equals(c.Value, value));
						DocumentsWindow.Wait(300);
					}
					window.Answer = null;
					Assert.Equal(QuotesStatus.Won, ((Alrato.Ff.App.UI.Settings.BoundControlBase.Choice) status.SelectedItem).Value);
					db.Db.Session.ExecTransactionally(delegate { Assert.Equal(QuotesStatus.Won, quote.QuoteStatus); });

					DocumentsWindow.Click(DocumentsWindow.Tool(view, "CreateInvoice"));
					DocumentsWindow.WaitFor(() => window.Documents.InvoiceController.SelectedObject != null, 5000);
					var invoice = (Invoice) window.Documents.InvoiceController.SelectedObject;
					// If no invoice appears, the recorded message boxes become the failure message
					// and show why.
					Assert.True(invoice != null, string.Join(" | ", window.MessageBoxes));
					Assert.True(window.Invoice.Visible);
					// Two carried lines plus the empty new row.
					Assert.Equal(2, ItemGrid(window.Invoice).Rows.Count - 1);
					db.Db.Session.ExecTransactionally(delegate {
						// Both the product line and the typed line carry over with the same prices
						// and VAT groups, and the quote stays Won.
						Assert.Equal(new[] { "Widget 2 x 50 Normal", "Consulting 3 x 100 Reduced" }, Lines(invoice));
						Assert.Equal(Lines(quote), Lines(invoice));
						Assert.Same(quote.Customer, invoice.Customer);
						Assert.Equal(QuotesStatus.Won, quote.QuoteStatus);
					});
				}
			}
		}

		[Fact]
		public void OrderBecomesADeliveryNoteAndThatAnInvoiceOfTheDeliveredQuantity()
		{
			using (var db = new Fixture()) {
				using (var window = new DocumentsWindow(db.Db)) {
					var orderView = Page<SalesOrderControl>(window, "SalesOrder");
					FillNewDocument(orderView, db.Company, 10m, false);
					var order = (SalesOrder) orderView.Controller.SelectedObject;
					db.Db.Session.ExecTransactionally(delegate { Assert.Equal(new[] { "Widget 10 x 50 Normal" }, Lines(order)); });

					DocumentsWindow.Click(DocumentsWindow.Tool(orderView, "CreateDeliveryNote"));
					DocumentsWindow.WaitFor(() => window.Documents.DeliveryNoteController.SelectedObject != null, 5000);
					var noteView = (DeliveryNoteControl) window.Documents.DeliveryNoteController.View;
					var note = (DeliveryNote) noteView.Controller.SelectedObject;
					Assert.True(note != null, string.Join(" | ", window.MessageBoxes));
					Assert.True(noteView.Visible);
					// Only 6 of the 10 go out with this note.
					DataGridView grid = ItemGrid(noteView);
					// The note starts with the order's single line.
					Assert.Equal(1, grid.Rows.Count - 1);
					Type(grid, 0, "Quantity", "6");
					LeaveRow(grid);
					db.Db.Session.ExecTransactionally(delegate {
						Assert.Equal(new[] { "Widget 6" }, Lines(note));
						// The order line records the 6 delivered out of the 10 ordered.
						Assert.Equal(6m, ((SalesOrderItem) order.SortedItems.Cast<Item>().Single()).QuantityDelivered);
					});

					DocumentsWindow.Click(DocumentsWindow.Tool(noteView, "CreateInvoice"));
					DocumentsWindow.WaitFor(() => window.Documents.InvoiceController.SelectedObject != null, 5000);
					var invoice = (Invoice) window.Documents.InvoiceController.SelectedObject;
					Assert.True(invoice != null, string.Join(" | ", window.MessageBoxes));
					Assert.True(window.Invoice.Visible);
					db.Db.Session.ExecTransactionally(delegate {
						// The invoice made from the note bills the 6 delivered at 50, not the 10
						// ordered.
						Assert.Equal(new[] { "Widget 6 x 50 Normal" }, Lines(invoice));
					});
				}
			}
		}

		[Fact]
		public void ReminderListsTheOverdueInvoicesItWasMadeFor()
		{
			using (var db = new Fixture()) {
				Company company = db.Company;
				// Three sent invoices, 60, 45 and 50 days old. Only the first two go into the
				// reminder, so the third (70) must not appear in its grid.
				Invoice first = db.StoreInvoice(DateTime.Today.AddDays(-60), 100m);
				Invoice second = db.StoreInvoice(DateTime.Today.AddDays(-45), 40m);
				db.StoreInvoice(DateTime.Today.AddDays(-50), 70m);
				Reminder reminder = null;
				db.Db.Session.ExecTransactionally(delegate {
					// Both entries belong to one customer. Single checks that one reminder comes
					// back.
					reminder = db.Db.Service<AccountService>().CreateReminders(new IAccountEntry[] { first, second }, DateTime.Today,
						company.Profile.DefaultReminderTerms).Single();
				});

				using (var window = new DocumentsWindow(db.Db)) {
					var view = Page<ReminderControl>(window, "Reminder");
					// The editor is expected to open on the reminder stored before the window was
					// made.
					Assert.Same(reminder, view.Controller.SelectedObject);
					var grid = DocumentsWindow.Descendants(DocumentsWindow.Find<ReminderItemsControl>(view, "items")).OfType<DataGridView>().Single();
					// The grid fills after the editor shows, so the test waits up to three seconds
					// for the two rows.
					DocumentsWindow.WaitFor(() => grid.Rows.Count == 2, 3000);
					var rows = grid.Rows.Cast<DataGridViewRow>()
						.Select(r => r.Cells["AccountEntry.Name"].FormattedValue + " " + r.Cells["Claim"].FormattedValue).OrderBy(s => s).ToArray();
					string[] expected = null;
					decimal total = 0;
					db.Db.Session.ExecTransactionally(delegate {
						// Using the reminder currency's format string makes each invoice's account
						// amount look as the grid shows it.
						string format = reminder.Currency.FormatString;
						expected = new[] { first.Name + " " + first.AccountAmount.ToString(format), second.Name + " " + second.AccountAmount.ToString(format) }
							.OrderBy(s => s).ToArray();
						total = reminder.TotalClaim;
					});
					Assert.Equal(expected, rows);
					// The total field must match the reminder's TotalClaim read from the store.
					Assert.Equal(total, DocumentsWindow.Find<AmountEditor>(view, "total").Amount);
				}
			}
		}

		/// <summary>The test database with the company, and sent invoices of it.</summary>
		sealed class Fixture : IDisposable
		{
			/// <summary>
			/// A new test database per fixture, released in Dispose.
			/// </summary>
			public readonly FfDatabase Db = new FfDatabase();
			public readonly Company Company;

			public Fixture()
			{
				Company = new Company(Db);
			}

			/// <summary>A sent invoice of one line at the net price, dated.</summary>
			public Invoice StoreInvoice(DateTime date, decimal net)
			{
				Invoice invoice = null;
				Db.Session.ExecTransactionally(delegate {
					// Created in the company with its invoice number series, then given the
					// customer and the date passed in.
					invoice = (Invoice) Db.Session.CreateObject(typeof(Invoice), Company.Profile, Company.Profile.InvoiceOptions.NumberSeries);
					invoice.Customer = Company.Customer;
					invoice.Date = date;
					SalesItem item = invoice.AppendNewItem();
					item.Description = "Work";
					// A single line of quantity 1, so the net amount is the unit price.
					item.Quantity = 1;
					item.UnitPrice = net;
					invoice.SetStatus(DocumentStatus.Sent);
				});
				return invoice;
			}

			public void Dispose()
			{
				// Disposing the fixture disposes its database.
				Db.Dispose();
			}
		}
	}
}
