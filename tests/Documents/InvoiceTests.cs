using System;
using System.Linq;
using System.Windows.Forms;
using Alrato.Ff.App.UI.Documents;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Services;
using Alrato.Tests.Support;
using Xunit;
using Xunit.Abstractions;

namespace Alrato.Tests.Documents
{
	public class InvoiceTests
	{
		readonly ITestOutputHelper output;

		public InvoiceTests(ITestOutputHelper output)
		{
			this.output = output;
		}

		static void Log(string s) { System.IO.File.AppendAllText("/tmp/explore.txt", s + "\n"); }

		static void Shot(Control root, string path)
		{
			var bmp = new System.Drawing.Bitmap(root.Width, root.Height);
			Draw(root, bmp, root);
			bmp.Save(path);
		}

		static void Draw(Control c, System.Drawing.Bitmap bmp, Control root)
		{
			if (!c.Visible || c.Width <= 0 || c.Height <= 0) return;
			var p = root.PointToClient(c.PointToScreen(System.Drawing.Point.Empty));
			if (c == root) p = System.Drawing.Point.Empty;
			try {
				using (var part = new System.Drawing.Bitmap(c.Width, c.Height)) {
					c.DrawToBitmap(part, new System.Drawing.Rectangle(0, 0, c.Width, c.Height));
					using (var g = System.Drawing.Graphics.FromImage(bmp)) g.DrawImage(part, p);
				}
			} catch (Exception) { }
			foreach (Control child in c.Controls.Cast<Control>().Reverse()) Draw(child, bmp, root);
		}

		static void Type(DataGridView grid, int row, string column, string text)
		{
			grid.CurrentCell = grid.Rows[row].Cells[column];
			grid.BeginEdit(true);
			var box = grid.EditingControl as TextBox;
			if (box != null) box.Text = text;
			else ((ComboBox) grid.EditingControl).Text = text;
			grid.NotifyCurrentCellDirty(true);
			grid.EndEdit();
			DocumentsWindow.Wait(100);
		}

		[Fact]
		public void Explore()
		{
			using (var db = new FfDatabase()) {
				CompanyProfile profile = db.CreateCompanyProfile("Documents Ltd");
				db.StoreLicense(profile);
				Customer customer = null; Address address = null; Product product = null;
				db.Session.ExecTransactionally(delegate {
					customer = db.Service<CreationService>().Customer(profile, "Alice Ltd");
					address = db.Service<CreationService>().Address(customer.Addresses, "1 High Street", null, null, "London", "N1 1AA", "United Kingdom", profile.Country.DefaultVatZone);
					product = db.Service<CreationService>().Product(profile, "P1");
					product.Description = "Widget";
					foreach (VatGroup g in profile.Country.VatGroups) if (g.Name == "Normal") product.VatGroup = g;
				});
				using (var window = new DocumentsWindow(db)) {
					InvoiceControl view = window.Invoice;
					DocumentsWindow.Click(DocumentsWindow.Tool(view, "NewObject"));
					Log("selected " + window.Documents.InvoiceController.SelectedObject);
					view.CustomerChooser.SetCustomer(customer);
					view.AddressChooser.Use(address);
					DocumentsWindow.Wait(300);
					ItemsControl items = DocumentsWindow.Find<ItemsControl>(view, "items");
					DocumentsWindow.Click(DocumentsWindow.Tool(items, "AddProducts"));
					var list = DocumentsWindow.Find<Alrato.Ff.App.UI.Products.ProductSearchListControl>(items, "productList");
					Log("list " + list);
					DocumentsWindow.Wait(300);
					var grid = DocumentsWindow.Descendants(items).OfType<DataGridView>().First(g => !DocumentsWindow.Descendants(list).Contains(g));
					Log("rows " + grid.Rows.Count + " ro " + grid.ReadOnly + " col " + grid.Columns["Description"].ReadOnly + " cell " + grid.Rows[0].Cells["Description"].ReadOnly + " en " + grid.Enabled + " " + grid.CanFocus + " add " + grid.AllowUserToAddRows + " upd " + ((Infragistics.Win.UltraWinGrid.UltraGrid) grid).DisplayLayout.Override.AllowUpdate + " locked " + ((Alrato.Ff.Core.Entities.Voucher) window.Documents.InvoiceController.SelectedObject).IsLocked);
					try {
					Type(grid, 0, "Description", "Consulting");
					Type(grid, 0, "Quantity", "3");
					Type(grid, 0, "UnitPrice", "100");
					Type(grid, 0, "VatGroupId", "Reduced");
					grid.CurrentCell = grid.Rows[grid.Rows.Count - 1].Cells["Description"];
					DocumentsWindow.Wait(500);
					} catch (Exception e) { Log("type " + e); }
					Log("rows " + grid.Rows.Count);
					foreach (string m in window.MessageBoxes) Log("box " + m);
					db.Session.ExecTransactionally(delegate {
						var inv = (Invoice) window.Documents.InvoiceController.SelectedObject;
						Log("customer " + inv.Customer + " address " + inv.Address + " items " + inv.Items.Count + " net " + inv.NetTotal + " vat " + inv.VatTotal);
					});
					Shot(window.Shell, "/tmp/invoice1.png");
				}
			}
		}
	}
}
