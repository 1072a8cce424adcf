/*
 * Drives the Customers area through its controls as a user would. Each test builds an Area on an
 * FfDatabase: it hands the database to ProgramContext, makes the view through the BootStrapper and
 * shows it in a window tied to the shell's controller. Helpers click toolbar items, fill the
 * create form, type into the search box and pump the message loop with Wait, so that timers and
 * delayed list updates run. Message boxes and the save dialog block the calling code, so Answering
 * runs a WinForms timer whose ticks press their buttons.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Customers;
using Alrato.Ff.App.UI;
using Alrato.Ff.App.UI.Customers;
using Alrato.Ff.App.UI.Shared;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Exceptions;
using Alrato.Tests.Support;
using Alrato.WinForms.Editors;
using DataObjects.NET;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace Alrato.Tests.Customers
{
	/// <summary>
	/// The Customers area (CustomersControl, made by the boot strapper, with its
	/// CustomersController) in a window of the program's shell, on the program's database; used as a
	/// user uses it (tools, forms, the search box), message boxes and the save dialog answered by a
	/// timer as a user would answer them.
	/// </summary>
	public class CustomersTests
	{
		/// <summary>A window of the shell (as ControlForm is) holding the area.</summary>
		class AreaWindow : Form, IFormView
		{
			readonly FormControllerBase controller;

			public AreaWindow(ShellController shell)
			{
				controller = new FormControllerBase(this, shell);
				Width = 1100;
				Height = 700;
			}

			public FormControllerBase Controller
			{
				get { return controller; }
			}

			/// <summary>
			/// The explicit IView implementation returns the same controller as the typed property.
			/// </summary>
			ControllerBase IView.Controller
			{
				get { return controller; }
			}
		}

		/// <summary>The area as the shell makes it: through the boot strapper, in a window of the shell.</summary>
		sealed class Area : IDisposable
		{
			readonly ShellForm shell;
			public readonly AreaWindow Window;
			public readonly CustomersControl View;

			public Area(FfDatabase db)
			{
				// ProgramContext.Use runs before the boot strapper, shell and view are built.
				ProgramContext.Use(db);
				var bootStrapper = new BootStrapper(new string[0], new[] { typeof(ShellForm).Assembly });
				shell = new ShellForm(bootStrapper);
				Window = new AreaWindow(shell.Controller);
				// The view is made by the boot strapper from its interface, and the cast expects
				// the result to be a CustomersControl.
				View = (CustomersControl) bootStrapper.CreateView(typeof(ICustomersView));
				View.Dock = DockStyle.Fill;
				Window.Controls.Add(View);
				Window.Show();
				// Pumping messages after Show lets handles be created and the view's first loading
				// run before a test acts.
				Wait(300);
			}

			public CustomersController Controller
			{
				get { return View.Controller; }
			}

			public T Find<T>(string name) where T : Control
			{
				return (T) Child(View, name);
			}

			public void Tool(string key)
			{
				// The view must hold exactly one ToolStrip, and the item is found by its key.
				ToolStripItem item = View.Controls.OfType<ToolStrip>().Single().Items[key];
				// Invoking OnItemClicked by reflection raises the strip's ItemClicked event as a
				// real click would, so handlers attached there run. Wait then lets the messages
				// that follow be processed.
				typeof(ToolStrip).GetMethod("OnItemClicked", BindingFlags.Instance | BindingFlags.NonPublic)
					.Invoke(item.Owner, new object[] { new ToolStripItemClickedEventArgs(item) });
				Wait(100);
			}

			/// <summary>New, the form filled in, Create.</summary>
			public void CreateCustomer(string name, string address1, string postalCode, string city)
			{
				Tool("New");
				var form = Find<CreateCustomerControl>("createCustomer");
				// The form must be visible after New and hidden again after Create; the hidden
				// form shows the create was accepted.
				Assert.True(form.Visible);
				Child(form, "name").Text = name;
				Child(form, "address1").Text = address1;
				Child(form, "postalCode").Text = postalCode;
				Child(form, "city").Text = city;
				((Button) Child(form, "create")).PerformClick();
				Wait(100);
				Assert.False(form.Visible);
			}

			/// <summary>Types into the search box and waits for the list to follow.</summary>
			public WinfraGrid Search(string text)
			{
				((TextBox) Child(Find<CustomerSearchListControl>("searchList"), "search")).Text = text;
				// Waits 1200 ms so the grid has followed the typed text before it is read.
				Wait(1200);
				return ((WinfraGrid) Child(Find<CustomerSearchListControl>("searchList"), "grid"));
			}

			public void Dispose()
			{
				// The area window is disposed before the shell form.
				Window.Dispose();
				shell.Dispose();
			}
		}

		static void Wait(int milliseconds)
		{
			// Keeps processing Windows messages every 20 ms until the time is up, so timers,
			// validation and redraws on this thread still run. Thread.Sleep alone would hold them
			// back.
			DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
			while (DateTime.Now < end) {
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
		}

		/// <summary>The control of that name under root (Mono finds those of a split container twice).</summary>
		static Control Child(Control root, string name)
		{
			// Distinct removes the duplicate hits. Single then throws if no control, or more than
			// one distinct control, has the name.
			return root.Controls.Find(name, true).Distinct().Single();
		}

		static List<string> Names(WinfraGrid grid)
		{
			// Reads the Name cell of each row in display order, so asserts compare the list
			// exactly as shown.
			return Enumerable.Range(0, grid.Rows.Count).Select(i => (string) grid.Rows[i].Cells["Name"].Value).ToList();
		}

		/// <summary>
		/// Runs action while a timer hands every other window that is open (a message box, the save
		/// dialog) to answer, as a user at the screen would, at each tick until it closes; gives the
		/// captions of those windows.
		/// </summary>
		static List<string> Answering(Form main, Action<Form> answer, Action action)
		{
			// seen keeps each window once, in the order it was first met, although answer is
			// called on it at every tick until it closes.
			var seen = new List<Form>();
			// A WinForms timer ticks on the UI thread, also while a modal window opened by action
			// runs its own message loop. That is what lets it answer the window action is waiting
			// on.
			var timer = new Timer { Interval = 300 };
			timer.Tick += delegate {
				// ToList takes a copy, so answer can close forms without changing the collection
				// being enumerated.
				foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
					if (form != main && form.Visible) {
						if (!seen.Contains(form))
							seen.Add(form);
						answer(form);
					}
			};
			timer.Start();
			try {
				action();
			}
			finally {
				timer.Stop();
			}
			// Captions are read from the forms seen once action has returned; the delete tests
			// count them.
			return seen.Select(f => f.Text).ToList();
		}

		static void PressButton(Form form, DialogResult result)
		{
			// Matches a button by its DialogResult or by its text without the mnemonic ampersand,
			// so "&Yes" matches DialogResult.Yes. First throws if the window has no such button.
			All(form).OfType<Button>().First(b => b.DialogResult == result || b.Text.Replace("&", string.Empty) == result.ToString())
				.PerformClick();
		}

		static IEnumerable<Control> All(Control root)
		{
			// Walks depth-first, giving each control before all of its descendants.
			foreach (Control c in root.Controls) {
				yield return c;
				foreach (Control d in All(c))
					yield return d;
			}
		}

		[Fact]
		public void CustomerCreatedWithNameAndBillingAddressIsFoundAndShownInTheDetails()
		{
			using (var db = new FfDatabase()) {
				db.CreateCompanyProfile("Customers Ltd");
				using (var area = new Area(db)) {
					area.CreateCustomer("Beta Supplies", "2 Low Road", "M1 1AA", "Manchester");
					area.CreateCustomer("Alpha Trading", "1 High Street", "LS1 4AB", "Leeds");

					// The search must list only the matching customer, and the details and billing
					// address chooser must show it, with the postal code followed by the city.
					WinfraGrid grid = area.Search("Alpha");
					Assert.Equal(new[] { "Alpha Trading" }, Names(grid));
					var details = area.Find<CustomerDetailsControl>("customerDetails");
					Assert.Equal("Alpha Trading", Child(details, "name").Text);
					string billing = Child(area.Find<AddressChooserControl>("billingAddress"), "current").Text;
					Assert.Contains("1 High Street", billing);
					Assert.Contains("LS1 4AB Leeds", billing);
				}
			}
		}

		/// <summary>The customer just created is the one selected and shown; a search of none shows no customer.</summary>
		[Fact]
		public void CustomerJustCreatedIsSelectedAndShown()
		{
			using (var db = new FfDatabase()) {
				db.CreateCompanyProfile("Customers Ltd");
				using (var area = new Area(db)) {
					area.CreateCustomer("Alpha Trading", "1 High Street", "LS1 4AB", "Leeds");
					area.CreateCustomer("Beta Supplies", "2 Low Road", "M1 1AA", "Manchester");
					// An extra wait lets the selection that follows the second create settle
					// before the grid is read.
					Wait(300);

					var grid = (WinfraGrid) Child(area.Find<CustomerSearchListControl>("searchList"), "grid");
					Assert.Equal("Beta Supplies", ((Customer) grid.SelectedObject).Name);
					var details = area.Find<CustomerDetailsControl>("customerDetails");
					Assert.Equal("Beta Supplies", Child(details, "name").Text);

					// A search that matches nothing must leave the details empty.
					area.Search("Nobody");
					Assert.Equal(string.Empty, Child(details, "name").Text);
				}
			}
		}

		[Fact]
		public void EditedCustomerIsKeptAfterReopen()
		{
			using (var db = new FfDatabase()) {
				db.CreateCompanyProfile("Customers Ltd");
				using (var area = new Area(db)) {
					area.CreateCustomer("Gamma Ltd", "3 Mill Lane", "YO1 7HH", "York");
					area.Search("Gamma");
					var details = area.Find<CustomerDetailsControl>("customerDetails");
					Control contact = Child(details, "contactPerson");
					contact.Text = "Jane Smith";
					// Each field is left after its edit so its Validated handling runs, as moving
					// the focus would; the test relies on that to carry the edit into the
					// customer.
					Leave(contact);
					Control name = Child(details, "name");
					name.Text = "Gamma Holdings";
					Leave(name);
				}

				// Closing and reopening the database, then building a new area, shows the edits
				// were stored and were not just held by the first view.
				db.Close();
				db.Open();
				using (var area = new Area(db)) {
					Assert.Equal(new[] { "Gamma Holdings" }, Names(area.Search("Gamma")));
					var details = area.Find<CustomerDetailsControl>("customerDetails");
					Assert.Equal("Jane Smith", Child(details, "contactPerson").Text);
				}
			}
		}

		/// <summary>Leaving a field, as the focus does: it is validated.</summary>
		static void Leave(Control control)
		{
			// Invokes the protected OnValidated by reflection, raising Validated without moving
			// the focus.
			typeof(Control).GetMethod("OnValidated", BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(control, new object[] { EventArgs.Empty });
		}

		[Fact]
		public void DeleteAfterConfirmationRemovesTheCustomer()
		{
			using (var db = new FfDatabase()) {
				CompanyProfile profile = db.CreateCompanyProfile("Customers Ltd");
				using (var area = new Area(db)) {
					area.CreateCustomer("Epsilon Parts", "5 Quay Side", "NE1 3AB", "Newcastle");
					area.CreateCustomer("Delta Goods", "4 Bridge Street", "CB1 1AA", "Cambridge");
					area.Search("Delta");

					// Yes is pressed in the confirmation box, and exactly one window must have
					// appeared. The customer must then be gone from the search, the full list and
					// the profile's customers.
					List<string> asked = Answering(area.Window, box => PressButton(box, DialogResult.Yes), () => area.Tool("Delete"));
					Assert.Single(asked);

					Assert.Empty(Names(area.Search("Delta")));
					Assert.Equal(new[] { "Epsilon Parts" }, Names(area.Search(string.Empty)));
					Assert.Equal(new[] { "Epsilon Parts" }, profile.Customers.Cast<Customer>().Select(c => c.Name).ToArray());

					// Of two listed customers, the one left after a delete is shown, and Delete removes it in turn.
					area.CreateCustomer("Zeta Tools", "6 Dock Road", "L1 1AA", "Liverpool");
					// With two customers listed, deleting the selected one must leave the other
					// shown in the details. A second Delete then removes it after one more
					// confirmation.
					WinfraGrid grid = area.Search(string.Empty);
					Answering(area.Window, box => PressButton(box, DialogResult.Yes), () => area.Tool("Delete"));
					Wait(300);
					Assert.Equal(Names(grid).Single(), Child(area.Find<CustomerDetailsControl>("customerDetails"), "name").Text);
					Assert.Single(Answering(area.Window, box => PressButton(box, DialogResult.Yes), () => area.Tool("Delete")));
					Assert.Empty(profile.Customers.Cast<Customer>());
				}
			}
		}

		[Fact]
		public void ExportToExcelWritesOneRowPerListedCustomerUnderTheHeader()
		{
			using (var db = new FfDatabase()) {
				db.CreateCompanyProfile("Customers Ltd");
				// A GUID in the file name keeps the save dialog from meeting an existing file;
				// finally deletes the file whatever the asserts do.
				string file = Path.Combine(Path.GetTempPath(), "customers-" + Guid.NewGuid().ToString("N") + ".xls");
				try {
					using (var area = new Area(db)) {
						area.CreateCustomer("North Traders", "6 North Street", "N1 1AA", "London");
						area.CreateCustomer("South Traders", "7 South Street", "S1 1AA", "Sheffield");
						area.CreateCustomer("West Goods", "8 West Street", "W1 1AA", "Bristol");
						area.Search("Traders");

						// The export asks for a file through the save dialog, which Save answers
						// with the temp path.
						Answering(area.Window, dialog => Save(dialog, file), () => area.Tool("ExportToExcel"));
					}

					IWorkbook workbook;
					// The workbook is read after the area is disposed. Row 0 is the header; the
					// search for Traders lists two of the three customers, so they fill rows 1 and
					// 2 and row 3 does not exist.
					using (var stream = File.OpenRead(file))
						workbook = new HSSFWorkbook(stream);
					ISheet sheet = workbook.GetSheetAt(0);
					Assert.Equal("Customer number", sheet.GetRow(0).GetCell(0).StringCellValue);
					Assert.Equal("Name", sheet.GetRow(0).GetCell(2).StringCellValue);
					Assert.Equal("Billing address.City", sheet.GetRow(0).GetCell(7).StringCellValue);
					Assert.Equal("North Traders", sheet.GetRow(1).GetCell(2).StringCellValue);
					Assert.Equal("London", sheet.GetRow(1).GetCell(7).StringCellValue);
					Assert.Equal("South Traders", sheet.GetRow(2).GetCell(2).StringCellValue);
					Assert.Null(sheet.GetRow(3));
				}
				finally {
					File.Delete(file);
				}
			}
		}

		/// <summary>Answers the save dialog as a user does: the file name typed, Save pressed.</summary>
		static void Save(Form dialog, string file)
		{
			// The file-name box is taken to be a plain ComboBox, not a subclass, with the editable
			// DropDown style. The path is typed into it before Save is pressed.
			ComboBox name = All(dialog).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown && c.GetType() == typeof(ComboBox));
			name.Text = file;
			All(dialog).OfType<Button>().First(b => b.Text.Replace("&", string.Empty) == "Save").PerformClick();
		}

		[Fact]
		public void CustomerReferencedByADocumentIsNotDeleted()
		{
			using (var db = new FfDatabase()) {
				CompanyProfile profile = db.CreateCompanyProfile("Customers Ltd");
				db.StoreLicense(profile);
				using (var area = new Area(db)) {
					area.CreateCustomer("Zeta Works", "9 Canal Street", "B1 1AA", "Birmingham");
					Customer customer = profile.Customers.Cast<Customer>().Single();
					db.Session.ExecTransactionally(delegate {
						var invoice = (Invoice) db.Session.CreateObject(typeof(Invoice), profile, profile.InvoiceOptions.NumberSeries);
						invoice.Customer = customer;
					});
					area.Search("Zeta");

					// Delete runs through a reflection call, so the ObjectIsInUseException raised
					// for a customer that is on an invoice comes out wrapped in
					// TargetInvocationException.
					var error = Assert.Throws<TargetInvocationException>(() =>
						Answering(area.Window, box => PressButton(box, DialogResult.Yes), () => area.Tool("Delete")));
					Assert.IsType<ObjectIsInUseException>(error.InnerException);

					// The refused delete leaves the customer unremoved, still listed and still the
					// single Customer in the database.
					Assert.NotEqual(DataObjectState.Removed, customer.State);
					Assert.Equal(new[] { "Zeta Works" }, Names(area.Search(string.Empty)));
					Assert.Equal(1, db.Session.CreateQuery("Select Customer").Execute().Count);
				}
			}
		}
	}
}
