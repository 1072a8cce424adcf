using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Alrato.Ff.App.UI.Products;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Services;
using Alrato.Tests.Support;
using Xunit;
namespace Alrato.Tests.Products
{
	public class ZzShot
	{
		static void Snap(Form form, string file)
		{
			var b = form.Bounds;
			var bmp = new Bitmap(b.Width, b.Height);
			using (var g = Graphics.FromImage(bmp)) g.CopyFromScreen(b.Location, Point.Empty, b.Size);
			bmp.Save(file, System.Drawing.Imaging.ImageFormat.Png);
		}
		[Fact]
		public void Shot()
		{
			using (var db = new FfDatabase()) {
				CompanyProfile profile = db.CreateCompanyProfile("Shot Ltd");
				db.Session.ExecTransactionally(delegate {
					var c = db.Service<CreationService>();
					c.Unit(profile.Units, "pcs", "Pieces"); c.Unit(profile.Units, "h", "Hours");
					c.PriceList(profile.PriceLists, "Trade");
					var p = c.Product(profile, "P-100"); p.Description = "Blue widget"; p.UnitCode = "pcs"; p.UnitCost = 4m;
					profile.SalesDocumentOptions.PriceList.GetOrCreatePrice(p).UnitPrice = 12.5m;
					p = c.Product(profile, "S-200"); p.Description = "Consulting"; p.UnitCode = "h";
					profile.SalesDocumentOptions.PriceList.GetOrCreatePrice(p).UnitPrice = 95m;
				});
				ProgramContext.Use(db);
				var form = new Form { Width = 1000, Height = 400 };
				var view = new ProductsControl { Dock = DockStyle.Fill };
				form.Controls.Add(view); form.Show();
				for (int i = 0; i < 20; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }
				form.Location = new Point(0, 0); for (int i = 0; i < 20; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(20); } Snap(form, "/tmp/products.png"); foreach (ToolStripItem it in System.Linq.Enumerable.OfType<ToolStrip>(view.Controls).Single().Items) System.Console.WriteLine("DBG {0} {1} {2} {3}", it.GetType().Name, it.Name, it.Bounds, it.Visible);
				form.Close();
				form = new Form { Width = 600, Height = 300 };
				var list = new ProductSearchListControl { Dock = DockStyle.Fill };
				form.Controls.Add(list); form.Show();
				list.Controller.SetPriceContext(profile.SalesDocumentOptions.PriceList, VatMode.Gross, profile.Country.DefaultVatZone);
				for (int i = 0; i < 20; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }
				form.Location = new Point(0, 0); for (int i = 0; i < 20; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(20); } Snap(form, "/tmp/searchlist.png");
				form.Close();
			}
		}
	}
}
