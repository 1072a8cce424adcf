/*
 * Drives the Settings pages as a user would and checks what they store. Each test makes an
 * FfDatabase with a company profile and points ProgramContext at it before it builds a page,
 * because a page loads that profile when Show displays it. Controls are reached by name or by type
 * through the Find helpers. The test sets them and saves through the page's own Save. It then
 * checks the entities, a rendered PDF, or the stored values after the database is closed and
 * opened again.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Alrato.Ff.App.UI.General;
using Alrato.Ff.App.UI.Settings;
using Alrato.Ff.App.UI.Shared;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Reporting;
using Alrato.Ff.Core.Services;
using Alrato.Tests.Support;
using Alrato.WinForms.Editors;
using Infragistics.Win.Misc;
using UglyToad.PdfPig;
using Xunit;

namespace Alrato.Tests.Settings
{
	/// <summary>
	/// The Settings pages of number series, document layouts and e-mail templates, each
	/// shown in a window with its controller made by the view, on the program's database.
	/// </summary>
	public class SettingsPagesTests
	{
		/// <summary>
		/// Shows the page in a window, as the Settings area shows it, so it loads and its controllers
		/// load the company profile of the program's database.
		/// </summary>
		static Form Show(Control page)
		{
			var form = new Form { Width = 900, Height = 700 };
			page.Dock = DockStyle.Fill;
			form.Controls.Add(page);
			form.Show();
			// Pumps pending messages so Load and layout run and the controllers fill the controls
			// before the caller looks for or sets them.
			Application.DoEvents();
			return form;
		}

		static T Find<T>(Control root, string name) where T : Control
		{
			// With searchAllChildren true the search covers every nested control. Single throws
			// when the name is missing or appears more than once, so a renamed or duplicated
			// control fails the test at this point.
			return (T)root.Controls.Find(name, true).Single();
		}

		/// <summary>
		/// Depth-first search in Controls order: the first descendant of type T wins, at any depth.
		/// The root itself is never tested, and null comes back when nothing matches.
		/// </summary>
		static T Find<T>(Control root) where T : Control
		{
			foreach (Control child in root.Controls) {
				if (child is T)
					return (T)child;
				T found = Find<T>(child);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>Sets the next number of the series in its page's editor and saves it as leaving the editor does.</summary>
		static void SetNextNumber(EntityNumberSeriesControl seriesPage, NumberSeries series, int nextNumber)
		{
			// The series is selected first so the editor shows that series, and the number typed
			// next goes to it and not to whichever series was selected before.
			Find<ListBox>(seriesPage, "lstSeries").SelectedItem = series;
			Find<WinfraNumericEditor>(seriesPage, "numNextNumber").Value = nextNumber;
			seriesPage.Save();
		}

		[Fact]
		public void ChangedNextInvoiceNumberIsTheNumberOfTheNextInvoice()
		{
			using (var db = new FfDatabase()) {
				CompanyProfile profile = db.CreateCompanyProfile("Numbers Ltd");
				db.StoreLicense(profile);
				ProgramContext.Use(db);
				var page = new NumberSeriesControl();
				// Disposing the form closes the page after the save, so the assertions that follow
				// read the entity and not the editor.
				using (Show(page))
					SetNextNumber((EntityNumberSeriesControl)page.InvoiceNumberSeries.View, profile.InvoiceOptions.NumberSeries, 52001);

				Assert.Equal(52001, profile.InvoiceOptions.NumberSeries.NextNumber);
				Invoice invoice = null;
				// A new invoice is drawn from the same series inside a transaction. Its Number
				// must equal the 52001 just saved, which shows the page changed the series the
				// program really uses.
				db.Session.ExecTransactionally(delegate {
					invoice = (Invoice)db.Session.CreateObject(typeof(Invoice), profile, profile.InvoiceOptions.NumberSeries);
				});
				Assert.Equal(52001, invoice.Number);
			}
		}

		[Fact]
		public void NumberBelowTheLastUsedIsNotHandedOutAgain()
		{
			using (var db = new FfDatabase()) {
				CompanyProfile profile = db.CreateCompanyProfile("Used Numbers Ltd");
				// Two customers are created before the page opens so the customer series has
				// already handed out numbers when its next number is set.
				var create = db.Service<CreationService>();
				db.Session.ExecTransactionally(delegate {
					create.Customer(profile, "First Customer");
					create.Customer(profile, "Second Customer");
				});
				ProgramContext.Use(db);
				var page = new NumberSeriesControl();
				using (Show(page))
					SetNextNumber((EntityNumberSeriesControl)page.CustomerNumberSeries.View, profile.CustomerNumberSeries, 10001);
				Assert.Equal(10001, profile.CustomerNumberSeries.NextNumber);

				Customer third = null;
				db.Session.ExecTransactionally(delegate { third = create.Customer(profile, "Third Customer"); });
				// NextNumber reads 10001, yet the third customer is expected to get 10003.
				// Creating a customer must therefore pass over the numbers the two earlier
				// customers hold instead of reusing them.
				Assert.Equal(10003, third.Number);
			}
		}

		[Fact]
		public void NewLayoutChosenForInvoicesIsTheOneAnInvoiceRendersWith()
		{
			using (var db = new FfDatabase()) {
				CompanyProfile profile = db.CreateCompanyProfile("Layouts Ltd");
				db.StoreLicense(profile);
				ProgramContext.Use(db);
				var page = new DocumentLayoutControl();
				DocumentLayout layout;
				using (Show(page)) {
					// The "New" drop-down of the first ToolStrip on the page holds one item per
					// layout kind, and "NewInvoiceLayout" adds an invoice layout.
					var newInvoiceLayout = (ToolStripDropDownButton)Find<ToolStrip>(page).Items["New"];
					newInvoiceLayout.DropDownItems["NewInvoiceLayout"].PerformClick();
					// The new layout is the list's selection right after the click, and the editor
					// found next is showing it.
					layout = page.List.Selected;
					var editor = Find<EditDocumentLayoutControl>(page);
					Find<WinfraTextEditor>(editor, "txtFooter1").Text = "Chosen footer of the new layout";
					editor.Save();
				}
				Assert.IsAssignableFrom<InvoiceLayout>(layout);
				Assert.Contains(layout, profile.InvoiceLayouts.Cast<DocumentLayout>());
				Assert.Equal("Chosen footer of the new layout", layout.Footer1);

				// Chosen for invoices where the program chooses it: the invoice options of the company.
				var options = new DocumentOptionsControl();
				using (Show(options)) {
					var tabs = Find<TabControl>(options);
					// DoEvents lets the invoice tab's page show before its combo box is looked up.
					tabs.SelectedTab = tabs.TabPages["invoice"];
					Application.DoEvents();
					var layouts = Find<WinfraComboEditor>(Find<InvoiceOptionsControl>(options), "layout");
					// Each combo item is a BoundControlBase.Choice whose Value is a layout ID.
					// Single finds the one index holding the new layout's ID and fails on none or
					// several. Setting SelectedIndex is what assigns the layout, and the
					// Assert.Same after the window closes checks that instance.
					layouts.SelectedIndex = Enumerable.Range(0, layouts.Items.Count)
						.Single(i => Equals(((BoundControlBase.Choice)layouts.Items[i]).Value, layout.ID));
				}
				Assert.Same(layout, profile.InvoiceOptions.Layout);

				Invoice invoice = null;
				db.Session.ExecTransactionally(delegate {
					invoice = (Invoice)db.Session.CreateObject(typeof(Invoice), profile, profile.InvoiceOptions.NumberSeries);
					invoice.Customer = db.Service<CreationService>().Customer(profile, "Layout Customer");
				});
				// The invoice is rendered by ReportingService and turned into PDF bytes. PdfPig's
				// words are joined with spaces so the footer phrase can be matched across its
				// words.
				byte[] pdf = ReportingUtils.GetPdf(db.Service<ReportingService>().RenderDocument(invoice));
				using (PdfDocument document = PdfDocument.Open(pdf))
					Assert.Contains("Chosen footer of the new layout",
						string.Join(" ", document.GetPages().SelectMany(p => p.GetWords()).Select(w => w.Text)));
			}
		}

		/// <summary>
		/// Every column option of an items layout is on the Columns group, and what is ticked
		/// there is stored with the layout and shown again after the database is reopened.
		/// </summary>
		[Fact]
		public void ColumnOptionsOfALayoutAreKeptAfterReopen()
		{
			using (var db = new FfDatabase()) {
				db.CreateCompanyProfile("Columns Ltd");
				ProgramContext.Use(db);
				var page = new DocumentLayoutControl();
				using (Show(page)) {
					((ToolStripDropDownButton)Find<ToolStrip>(page).Items["New"]).DropDownItems["NewInvoiceLayout"].PerformClick();
					// The Columns group is the first UltraExpandableGroupBox in the editor. Cast
					// throws if its panel holds anything but check boxes, and the count then fixes
					// the number of column options at 12.
					var columns = Find<UltraExpandableGroupBox>(Find<EditDocumentLayoutControl>(page)).Panel.Controls.Cast<CheckBox>().ToList();
					Assert.Equal(12, columns.Count);
					// Only two options are changed; the others keep the state a new layout starts
					// with.
					columns.Single(c => c.Text == "Print VAT").CheckState = CheckState.Checked;
					columns.Single(c => c.Text == "Handle discount").CheckState = CheckState.Unchecked;
					Find<EditDocumentLayoutControl>(page).Save();
				}

				// Closing and opening again reloads everything from the store. ProgramContext.Use
				// is repeated so pages use the reopened database.
				db.Close();
				db.Open();
				ProgramContext.Use(db);
				// The one invoice layout whose PrintVat is not null is the one edited here. The
				// three check states map to true, false and null, so untouched options such as
				// PrintProductCode read null.
				var layout = db.Session.CreateQuery("Select InvoiceLayout").Execute().Cast<ItemsDocumentLayout>().Single(l => l.PrintVat != null);
				Assert.Equal(true, layout.PrintVat);
				Assert.Equal(false, layout.HandleDiscount);
				Assert.Null(layout.PrintProductCode);
				var reopened = new DocumentLayoutControl();
				using (Show(reopened)) {
					// Selecting the loaded layout makes the editor show it, and DoEvents lets the
					// editor fill its check boxes. "Print total" was never touched and so shows
					// Indeterminate.
					Find<ListBox>(reopened).SelectedItem = layout;
					Application.DoEvents();
					var columns = Find<UltraExpandableGroupBox>(Find<EditDocumentLayoutControl>(reopened)).Panel.Controls.Cast<CheckBox>();
					Assert.Equal(CheckState.Checked, columns.Single(c => c.Text == "Print VAT").CheckState);
					Assert.Equal(CheckState.Indeterminate, columns.Single(c => c.Text == "Print total").CheckState);
				}
			}
		}

		/// <summary>
		/// The opened Phone numbers group of Company info shows its list under its header, and a number
		/// added there is stored with the company.
		/// </summary>
		[Fact]
		public void PhoneNumberAddedInCompanyInfoIsStoredWithTheCompany()
		{
			using (var db = new FfDatabase()) {
				db.CreateCompanyProfile("Phones Ltd");
				ProgramContext.Use(db);
				var page = new CompanyInfoControl();
				using (Show(page)) {
					var group = Find<UltraExpandableGroupBox>(page, "groupPhoneNumbers");
					group.Expanded = true;
					Application.DoEvents();
					var list = Find<ListEditor>(group);
					// The list's client area is mapped to screen coordinates and then into the
					// group's client coordinates. It must fall wholly inside the group's client
					// rectangle, so an opened group does not draw its list outside itself.
					Assert.True(group.ClientRectangle.Contains(group.RectangleToClient(list.RectangleToScreen(list.ClientRectangle))));
					// Add puts a new row into the grid with its first cell in edit mode, which is
					// why EditingControl exists for the name typed next.
					Find<ToolStrip>(list).Items["Add"].PerformClick();
					DataGridView grid = list.Grid;
					grid.EditingControl.Text = "Sales";
					grid.EndEdit();
					// Moving to the Number cell and calling BeginEdit(true) opens that cell's
					// editor with its text selected, ready for the number.
					grid.CurrentCell = grid.CurrentRow.Cells["Number"];
					grid.BeginEdit(true);
					grid.EditingControl.Text = "020 7946 0101";
					grid.EndEdit();
				}

				db.Close();
				db.Open();
				// After the reopen, Single requires exactly one profile and exactly one phone
				// number, so the row was stored once, with both cells.
				var profile = db.Session.CreateQuery("Select CompanyProfile").Execute().Cast<CompanyProfile>().Single();
				PhoneNumber number = profile.PhoneNumbers.Cast<PhoneNumber>().Single();
				Assert.Equal("Sales", number.Name);
				Assert.Equal("020 7946 0101", number.Number);
			}
		}

		[Fact]
		public void EmailTemplateAddedAndEditedIsKeptAfterReopen()
		{
			using (var db = new FfDatabase()) {
				CompanyProfile profile = db.CreateCompanyProfile("Templates Ltd");
				// The profile may start with templates of its own, so the count is taken first and
				// the reopened list must hold exactly one more.
				int before = profile.EmailTemplates.Count;
				ProgramContext.Use(db);
				var page = new GeneralControl();
				using (Show(page)) {
					page.ActivateEmailTemplatesView();
					Find<ToolStrip>(Find<EmailTemplateListControl>(page)).Items["New"].PerformClick();
					var editor = Find<EditEmailTemplateControl>(page);
					Find<WinfraTextEditor>(editor, "txtName").Text = "Overdue reminder";
					Find<WinfraTextEditor>(editor, "txtSubject").Text = "Your invoice is overdue";
					Find<WinfraTextEditor>(editor, "txtBody").Text = "Please pay soon.";
					editor.Save();
				}

				db.Close();
				db.Open();
				ProgramContext.Use(db);
				var reopened = new GeneralControl();
				using (Show(reopened)) {
					ListBox list = Find<ListBox>(Find<EmailTemplateListControl>(reopened));
					Assert.Equal(before + 1, list.Items.Count);
					// Selecting the stored template makes the editor show it, and the editor's
					// fields are then compared with what was typed.
					list.SelectedItem = list.Items.Cast<EmailTemplate>().Single(t => t.Name == "Overdue reminder");
					var editor = Find<EditEmailTemplateControl>(reopened);
					Assert.Equal("Your invoice is overdue", Find<WinfraTextEditor>(editor, "txtSubject").Text);
					Assert.Equal("Please pay soon.", Find<WinfraTextEditor>(editor, "txtBody").Text);
				}
			}
		}
	}
}
