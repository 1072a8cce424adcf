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
	/// Issue 16: the product catalogue (ProductsControl with its ProductsController) in a window, on
	/// the program's database; products typed into its grid as a user types them.
	/// </summary>
	public class ProductsTests
	{
		static Form Show(Control view)
		{
			var form = new Form { Width = 1000, Height = 600 };
			view.Dock = DockStyle.Fill;
			form.Controls.Add(view);
			form.Show();
			Application.DoEvents();
			return form;
		}

		static T Find<T>(Control root, string name) where T : Control
		{
			return (T)root.Controls.Find(name, true).Single();
		}

		static ToolStrip Tools(Control view)
		{
			return view.Controls.OfType<ToolStrip>().Single();
		}

		/// <summary>Clicks the tool as the mouse does (which raises the tool strip's ItemClicked).</summary>
		static void Click(ToolStripItem item)
		{
			typeof(ToolStrip).GetMethod("OnItemClicked", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
				.Invoke(item.Owner, new object[] { new ToolStripItemClickedEventArgs(item) });
		}

		static void Wait(int milliseconds)
		{
			DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
			while (DateTime.Now < end) {
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
		}

		/// <summary>Types text into the cell of the column key in the row, as into the cell's editor.</summary>
		static void Type(WinfraGrid grid, int row, string key, string text)
		{
			grid.CurrentCell = grid[key, row];
			Assert.True(grid.BeginEdit(true));
			var list = grid.EditingControl as ComboBox;
			if (list != null)
			{
				list.SelectedIndex = list.FindStringExact(text);
				for (int i = 0; i < list.Items.Count; i++) Console.WriteLine("DBG item '{0}'", list.GetItemText(list.Items[i]));
				Console.WriteLine("DBG combo items={0} idx={1} val={2} fv={3}", list.Items.Count, list.SelectedIndex, list.SelectedValue, grid.EditingControl is IDataGridViewEditingControl ? ((IDataGridViewEditingControl)grid.EditingControl).GetEditingControlFormattedValue(DataGridViewDataErrorContexts.Commit) : null);
			}
			else
				grid.EditingControl.Text = text;
			Assert.True(grid.EndEdit());
			Console.WriteLine("DBG {0} -> {1} / {2} {3}", key, grid[key, row].Value, grid.Rows[row].Cells[key].Value, grid.Rows[row].Cells[key].Value == null ? null : grid.Rows[row].Cells[key].Value.GetType());
		}

		/// <summary>Presses New and types the product into the new row, leaving it (which saves it).</summary>
		static void NewProduct(ProductsControl view, string code, string unit, string price)
		{
			var grid = Find<WinfraGrid>(view, "grid");
			Console.WriteLine("DBG rows={0} data={1} ro={2} cur={3}", grid.RowCount, grid.Rows.Count, grid.ReadOnly, grid.CurrentCell);
			Click(Tools(view).Items["New"]);
			Console.WriteLine("DBG after click cur={0}", grid.CurrentCell);
			var r = grid.DisplayLayout.Bands[0].AddNew();
			Console.WriteLine("DBG addnew {0} {1}", r == null ? -1 : r.ListIndex, grid.CurrentCell);
			Console.WriteLine("DBG rows={0} data={1} ro={2} cur={3}", grid.RowCount, grid.Rows.Count, grid.ReadOnly, grid.CurrentCell);
			int row = grid.CurrentCell.RowIndex;
			Type(grid, row, "Code", code);
			Type(grid, row, "UnitCode", unit);
			Type(grid, row, "Price", price);
			Type(grid, row, "UnitCost", "1.25");
			Type(grid, row, "VatGroupId", "Reduced");
			grid.CurrentCell = null;
		}

		/// <summary>Types the text into the search box and waits for the list to follow.</summary>
		static WinfraGrid Search(ProductsControl view, string text)
		{
			Tools(view).Items["search"].Text = text;
			Wait(1200);
			return Find<WinfraGrid>(view, "grid");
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
				CreateUnit(db, profile, "pcs");
				ProgramContext.Use(db);
				var view = new ProductsControl();
				using (Show(view)) {
					NewProduct(view, "P-100", "pcs", "12.50");
					NewProduct(view, "Q-200", "", "3");
				}

				db.Close();
				db.Open();
				ProgramContext.Use(db);
				var reopened = new ProductsControl();
				using (Show(reopened)) {
					WinfraGrid grid = Search(reopened, "P-1");
					Assert.Equal(1, grid.Rows.Count);
					Assert.Equal("P-100", Cell(grid, 0, "Code"));
					Assert.Equal("pcs", Cell(grid, 0, "UnitCode"));
					Assert.Equal(12.50m, Cell(grid, 0, "Price"));
				}
			}
		}
	}
}
