/*
 * Exercises the product catalogue and the add-product list, each hosted in a plain form on a test
 * database. Helpers drive them as a user would: Click raises a tool strip's ItemClicked, Type
 * edits one grid cell through its editor, NewProduct and SetPrice fill rows, and Search types into
 * the search box and then waits. AnswerSaveDialog and AnswerMessageBox start UI timers before the
 * click that opens a modal window, and those timers answer the window once it shows. The tests
 * check the results in the database, in a reopened view, in invoice lines and in the exported
 * workbook read back with NPOI.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Alrato.Ff.App.UI.Products;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Services;
using Alrato.Tests.Support;
using Alrato.WinForms.Editors;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace Alrato.Tests.Products
{
	/// <summary>
	/// The product catalogue (ProductsControl with its ProductsController) and the
	/// add-product list (ProductSearchListControl with its ProductSearchListController), each in a
	/// window on the program's database; products typed into the grid as a user types them, the
	/// export's save dialog and the delete question answered as a user answers them.
	/// </summary>
	public class ProductsTests
	{
		static Form Show(Control view)
		{
			// The view fills a fixed-size form. DoEvents handles pending messages so the view is
			// laid out and loaded before a test looks up its controls, and disposing the returned
			// form closes the window.
			var form = new Form { Width = 1000, Height = 600 };
			view.Dock = DockStyle.Fill;
			form.Controls.Add(view);
			form.Show();
			Application.DoEvents();
			return form;
		}

		static T Find<T>(Control root, string name) where T : Control
		{
			// Searches every descendant. Single throws when no control, or more than one, has the
			// name.
			return (T)root.Controls.Find(name, true).Single();
		}

		static ToolStrip Tools(Control view)
		{
			return view.Controls.OfType<ToolStrip>().Single();
		}

		/// <summary>Clicks the tool as the mouse does (which raises the tool strip's ItemClicked).</summary>
		static void Click(ToolStripItem item)
		{
			// OnItemClicked is protected, so it is invoked by reflection on the item's Owner, the
			// strip the item belongs to. The strip's ItemClicked handlers receive the item in the
			// event arguments.
			typeof(ToolStrip).GetMethod("OnItemClicked", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
				.Invoke(item.Owner, new object[] { new ToolStripItemClickedEventArgs(item) });
		}

		/// <summary>
		/// Answers the next save dialog as a user does: types the file name into its name box and
		/// presses its Save button.
		/// </summary>
		static IDisposable AnswerSaveDialog(string file)
		{
			// A WinForms timer ticks on the UI thread, so it keeps firing inside the modal
			// dialog's own message loop. The caller opens the dialog inside the using block, and
			// disposing the timer stops it if no dialog came.
			var timer = new Timer { Interval = 100 };
			timer.Tick += delegate {
				// Each tick looks for a visible form titled "Save As". Until one appears the tick
				// returns and tries again 100 ms later.
				Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Text == "Save As");
				if (dialog == null)
					return;
				// The timer is stopped first, so a later tick cannot answer the same dialog a
				// second time while the click is being handled.
				timer.Stop();
				// The file name box is taken to be the one combo box whose style allows typing.
				// Single throws if the dialog has none or several.
				Descendants(dialog).OfType<ComboBox>().Single(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
				((Button)dialog.AcceptButton).PerformClick();
			};
			timer.Start();
			return timer;
		}

		/// <summary>Answers the next message box by its button.</summary>
		static IDisposable AnswerMessageBox(string button)
		{
			var timer = new Timer { Interval = 100 };
			timer.Tick += delegate {
				// The first visible modal form is taken as the message box. The button is matched
				// with its "&" markers removed, so "Yes" matches a caption of "&Yes".
				Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Modal);
				if (box == null)
					return;
				timer.Stop();
				box.Controls.OfType<Button>().Single(b => b.Text.Replace("&", "") == button).PerformClick();
			};
			timer.Start();
			return timer;
		}

		static System.Collections.Generic.IEnumerable<Control> Descendants(Control root)
		{
			// Depth first: each child is yielded before its own descendants, recursively down the
			// whole tree.
			foreach (Control child in root.Controls) {
				yield return child;
				foreach (Control grandChild in Descendants(child))
					yield return grandChild;
			}
		}

		static void Wait(int milliseconds)
		{
			// Pumps messages every 20 ms until the time is up, so timers and posted work in the
			// views run during the wait. A single long sleep would hold them all back.
			DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
			while (DateTime.Now < end) {
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
		}

		/// <summary>Types text into the cell of the column key in the row, as into the cell's editor.</summary>
		static void Type(WinfraGrid grid, int row, string key, string text)
		{
			// The cell is made current, then BeginEdit(true) opens its editor with the contents
			// selected. The assert fails if the grid refuses to edit that cell.
			grid.CurrentCell = grid[key, row];
			Assert.True(grid.BeginEdit(true));
			var list = grid.EditingControl as ComboBox;
			// A combo box editor gets the item whose text matches exactly. A text not in the list
			// gives index -1, which leaves nothing selected; any other editor takes the text as
			// is.
			if (list != null)
				list.SelectedIndex = list.FindStringExact(text);
			else
				grid.EditingControl.Text = text;
			// EndEdit commits the editor's value into the cell. It returns false when the grid
			// rejects the value.
			Assert.True(grid.EndEdit());
		}

		/// <summary>Presses New and types the product into the new row, leaving it (which saves it).</summary>
		static void NewProduct(ProductsControl view, string code, string unit, string price)
		{
			var grid = Find<WinfraGrid>(view, "grid");
			// New makes a fresh row current, and its index is read from the current cell so all
			// three columns go into that row.
			Click(Tools(view).Items["New"]);
			int row = grid.CurrentCell.RowIndex;
			Type(grid, row, "Code", code);
			Type(grid, row, "UnitCode", unit);
			Type(grid, row, "Price", price);
			// Clearing the current cell moves off the row. It has to come after all three cells
			// are typed.
			grid.CurrentCell = null;
		}

		/// <summary>Types the text into the search box and waits for the list to follow.</summary>
		static WinfraGrid Search(ProductsControl view, string text)
		{
			Find<TextBox>(view, "search").Text = text;
			// The 1200 ms wait pumps messages, giving the list time to follow the text before the
			// grid is returned.
			Wait(1200);
			return Find<WinfraGrid>(view, "grid");
		}

		/// <summary>Chooses the price list at the top and types the product's price in it.</summary>
		static void SetPrice(ProductsControl view, PriceList priceList, string code, string price)
		{
			// Choosing the list at the top decides which price list the Price column shows and
			// edits. The product's row is then found by Code, and Single fails on zero or several
			// matches.
			Find<ComboBox>(view, "priceLists").SelectedItem = priceList;
			var grid = Find<WinfraGrid>(view, "grid");
			int row = Enumerable.Range(0, grid.Rows.Count).Single(i => (string)Cell(grid, i, "Code") == code);
			Type(grid, row, "Price", price);
			grid.CurrentCell = null;
		}

		static PriceList CreatePriceList(FfDatabase db, CompanyProfile profile, string name)
		{
			PriceList list = null;
			db.Session.ExecTransactionally(delegate { list = db.Service<CreationService>().PriceList(profile.PriceLists, name); });
			return list;
		}

		static Product Product(FfDatabase db, CompanyProfile profile, string code)
		{
			// The query is limited to this profile and this code. Single throws
			// InvalidOperationException when no product matches, which the delete test relies on.
			var query = db.Session.CreateQuery("Select Product Where {CompanyProfile} = @profile and {Code} = @code");
			query.Parameters.Add("@profile", profile.ID);
			query.Parameters.Add("@code", code);
			return query.Execute().Cast<Product>().Single();
		}

		static object Cell(WinfraGrid grid, int row, string key)
		{
			return grid.Rows[row].Cells[key].Value;
		}

		static Unit CreateUnit(FfDatabase db, CompanyProfile profile, string code)
		{
			Unit unit = null;
			db.Session.ExecTransactionally(delegate { unit = db.Service<CreationService>().Unit(profile.Units, code, code); });
			return unit;
		}

		[Fact]
		public void ProductCreatedWithCodePriceAndUnitIsFoundByCodeAndKeptAfterReopen()
		{
			using (var db = new FfDatabase()) {
				CompanyProfile profile = db.CreateCompanyProfile("Products Ltd");
				// The unit "pcs" must exist before typing, because the UnitCode editor picks from
				// a list. Q-200 is typed with an empty unit.
				CreateUnit(db, profile, "pcs");
				ProgramContext.Use(db);
				var view = new ProductsControl();
				using (Show(view)) {
					NewProduct(view, "P-100", "pcs", "12.50");
					NewProduct(view, "Q-200", "", "3");
				}

				// The same database is closed and opened again, and ProgramContext is pointed at
				// it anew. The reopened view can therefore only show what was stored.
				db.Close();
				db.Open();
				ProgramContext.Use(db);
				var reopened = new ProductsControl();
				using (Show(reopened)) {
					// "P-1" matches P-100 but not Q-200, so exactly one row comes back, carrying
					// the unit and the 12.50 price typed earlier.
					WinfraGrid grid = Search(reopened, "P-1");
					Assert.Equal(1, grid.Rows.Count);
					Assert.Equal("P-100", Cell(grid, 0, "Code"));
					Assert.Equal("pcs", Cell(grid, 0, "UnitCode"));
					Assert.Equal(12.50m, Cell(grid, 0, "Price"));
				}
			}
		}

		[Fact]
		public void PriceInASecondPriceListIsThePriceOfAnItemLineForACustomerOnThatList()
		{
			using (var db = new FfDatabase()) {
				CompanyProfile profile = db.CreateCompanyProfile("Price Lists Ltd");
				db.StoreLicense(profile);
				// T-1 gets 20 in the profile's default list and 15 in the Trade list, which
				// SetPrice fills through the list chooser.
				PriceList trade = CreatePriceList(db, profile, "Trade");
				ProgramContext.Use(db);
				var view = new ProductsControl();
				using (Show(view)) {
					NewProduct(view, "T-1", "", "20");
					SetPrice(view, trade, "T-1", "15");
				}

				Customer customer = null;
				SalesItem line = null;
				db.Session.ExecTransactionally(delegate {
					customer = db.Service<CreationService>().Customer(profile, "Trade Customer");
					// This customer's options point at Trade, so the line created next takes 15
					// from that list once its product is set.
					customer.SalesDocumentOptions.PriceList = trade;
					// CreateObject is given the profile and the invoice number series from the
					// invoice options.
					var invoice = (Invoice)db.Session.CreateObject(typeof(Invoice), profile, profile.InvoiceOptions.NumberSeries);
					invoice.Customer = customer;
					line = (SalesItem)invoice.AppendNewItem();
					line.Product = Product(db, profile, "T-1");
				});
				Assert.Equal(15m, line.UnitPrice);

				// The list a customer without a list of its own is on keeps its price.
				db.Session.ExecTransactionally(delegate {
					var invoice = (Invoice)db.Session.CreateObject(typeof(Invoice), profile, profile.InvoiceOptions.NumberSeries);
					invoice.Customer = db.Service<CreationService>().Customer(profile, "Other Customer");
					line = (SalesItem)invoice.AppendNewItem();
					line.Product = Product(db, profile, "T-1");
				});
				Assert.Equal(20m, line.UnitPrice);
			}
		}

		[Fact]
		public void ExcelExportListsTheProductsWithTheirPrices()
		{
			using (var db = new FfDatabase()) {
				CompanyProfile profile = db.CreateCompanyProfile("Export Ltd");
				CreateUnit(db, profile, "pcs");
				PriceList trade = CreatePriceList(db, profile, "Trade");
				ProgramContext.Use(db);
				string file = Path.Combine(Path.GetDirectoryName(db.DatabasePath), "Products.xls");
				var view = new ProductsControl();
				using (Show(view)) {
					NewProduct(view, "E-1", "pcs", "7.25");
					NewProduct(view, "E-2", "", "100");
					SetPrice(view, trade, "E-2", "80");
					using (AnswerSaveDialog(file))
						Click(Tools(view).Items["ExportToExcel"]);
				}

				using (var stream = File.OpenRead(file)) {
					ISheet sheet = new HSSFWorkbook(stream).GetSheetAt(0);
					string defaultList = profile.SalesDocumentOptions.PriceList.Name;
					// The header row holds the two list names in columns 6 and 8, in either order.
					// Ordering by n != defaultList puts the default first, since false sorts
					// before true, so the check does not depend on the column.
					Assert.Equal(new[] { defaultList, "Trade" }, new[] { sheet.GetRow(0).GetCell(6).StringCellValue, sheet.GetRow(0).GetCell(8).StringCellValue }.OrderBy(n => n != defaultList));
					int tradeColumn = sheet.GetRow(0).GetCell(6).StringCellValue == "Trade" ? 6 : 8;
					// Because the price columns are 6 and 8, 14 minus one gives the other. For
					// example, Trade in column 6 puts the default list in column 8.
					int defaultColumn = 14 - tradeColumn;
					// The products sit in rows 2 and 3 in either order. Row 4 must be empty, so
					// the export holds exactly the two products.
					IRow e1 = Enumerable.Range(2, 2).Select(sheet.GetRow).Single(r => r.GetCell(0).StringCellValue == "E-1");
					IRow e2 = Enumerable.Range(2, 2).Select(sheet.GetRow).Single(r => r.GetCell(0).StringCellValue == "E-2");
					Assert.Equal("pcs", e1.GetCell(1).StringCellValue);
					Assert.Equal(7.25, e1.GetCell(defaultColumn).NumericCellValue);
					Assert.Equal(100, e2.GetCell(defaultColumn).NumericCellValue);
					Assert.Equal(80, e2.GetCell(tradeColumn).NumericCellValue);
					Assert.Null(sheet.GetRow(4));
				}
			}
		}

		[Fact]
		public void AddProductListFindsAProductByCodeWithThePriceOfTheDocumentsPriceList()
		{
			using (var db = new FfDatabase()) {
				CompanyProfile profile = db.CreateCompanyProfile("Search Ltd");
				PriceList trade = CreatePriceList(db, profile, "Trade");
				Product product = null;
				db.Session.ExecTransactionally(delegate {
					var create = db.Service<CreationService>();
					create.Product(profile, "S-2");
					product = create.Product(profile, "S-1");
					// S-1 costs 10 in the default list and 8 in Trade. S-2 exists so that the
					// search has something to leave out.
					profile.SalesDocumentOptions.PriceList.GetOrCreatePrice(product).UnitPrice = 10m;
					trade.GetOrCreatePrice(product).UnitPrice = 8m;
				});
				ProgramContext.Use(db);
				var view = new ProductSearchListControl();
				using (Show(view)) {
					// Setting the price context to Trade before the search makes the Price column
					// show 8 from Trade rather than 10 from the default list.
					view.Controller.SetPriceContext(trade, VatMode.Net, profile.Country.DefaultVatZone);
					Find<TextBox>(view, "search").Text = "S-1";
					Wait(1200);
					var grid = Find<WinfraGrid>(view, "grid");
					Assert.Equal(1, grid.Rows.Count);
					Assert.Equal("S-1", Cell(grid, 0, "Code"));
					Assert.Equal(8m, Cell(grid, 0, "Price"));
					// Making a cell of the row current is what moves the controller's
					// SelectedProduct to that product.
					grid.CurrentCell = grid["Code", 0];
					Assert.Same(product, view.Controller.SelectedProduct);
				}
			}
		}

		[Fact]
		public void DeleteRemovesTheChosenProductOnceConfirmed()
		{
			using (var db = new FfDatabase()) {
				CompanyProfile profile = db.CreateCompanyProfile("Delete Ltd");
				db.Session.ExecTransactionally(delegate {
					db.Service<CreationService>().Product(profile, "D-1");
					db.Service<CreationService>().Product(profile, "D-2");
				});
				ProgramContext.Use(db);
				var view = new ProductsControl();
				using (Show(view)) {
					var grid = Find<WinfraGrid>(view, "grid");
					grid.Focus();
					// The D-2 row is found by its code, so the test does not depend on the order
					// of the two rows.
					grid.CurrentCell = grid["Code", Enumerable.Range(0, 2).Single(i => (string)Cell(grid, i, "Code") == "D-2")];
					// The answering timer clicks Yes on the confirmation that Delete opens, while
					// the click is still in progress.
					using (AnswerMessageBox("Yes"))
						Click(Tools(view).Items["Delete"]);
					Assert.Equal(new[] { "D-1" }, Enumerable.Range(0, grid.Rows.Count).Select(i => Cell(grid, i, "Code")));
				}
				Assert.Equal("D-1", Product(db, profile, "D-1").Code);
				// D-2 has left the database, so Product's Single throws on the empty result.
				Assert.Throws<InvalidOperationException>(() => Product(db, profile, "D-2"));
			}
		}
	}
}
