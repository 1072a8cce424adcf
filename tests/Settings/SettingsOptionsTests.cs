/*
 * Drives Settings pages in a window on a test database: document options with payment terms,
 * reminder terms, VAT codes and units. Each test checks what the edits leave in the entities and
 * in documents created afterwards. Every test points ProgramContext at its database before
 * creating the view, shows the view through Show and reaches inner controls with the recursive
 * Find. After each action it pumps messages with Application.DoEvents, so the views react before
 * the next check.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Alrato.Ff.App.Logic.Settings;
using Alrato.Ff.App.UI.Settings;
using Alrato.Ff.App.UI.Shared;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Reporting;
using Alrato.Ff.Core.Services;
using Alrato.Tests.Support;
using Alrato.WinForms.Editors;
using DataObjects.NET;
using Xunit;

namespace Alrato.Tests.Settings
{
	/// <summary>
	/// The document options, VAT and prices pages of Settings, through their controllers
	/// on the real views, shown in a window under Xvfb.
	/// </summary>
	public class SettingsOptionsTests
	{
		[Fact]
		public void NewPaymentTermsChosenAsDefaultAreTheTermsOfTheNextInvoice()
		{
			using (var db = new FfDatabase())
			{
				CompanyProfile profile = db.CreateCompanyProfile("Terms Ltd");
				db.StoreLicense(profile);
				ProgramContext.Use(db);
				PaymentTerms terms;
				using (Form form = Show(new DocumentOptionsControl()))
				{
					var page = Find<DocumentOptionsControl>(form);
					// Activating the payment terms tab and pumping messages creates the
					// PaymentTermsControl that Find looks up next.
					page.ActivatePaymentTerms();
					Application.DoEvents();
					var termsPage = Find<PaymentTermsControl>(page);
					// The terms present before New are recorded, so the one New adds can be told
					// apart. Single fails unless exactly one was added.
					var known = profile.PaymentTerms.Cast<PaymentTerms>().ToList();
					termsPage.List.OnToolClick("New");
					Application.DoEvents();
					terms = profile.PaymentTerms.Cast<PaymentTerms>().Single(t => !known.Contains(t));
					var editor = Find<EditPaymentTermsControl>(termsPage);
					Assert.Same(terms, editor.EditingObject);
					// The editor writes the value straight into the terms being edited, as the
					// assert that follows checks.
					Find<WinfraNumericEditor>(editor, "daysCredit").Value = 14;
					Assert.Equal(14, terms.DaysCredit);

					var tabs = Find<TabControl>(page);
					tabs.SelectedTab = tabs.TabPages["invoice"];
					Application.DoEvents();
					var paymentTerms = Find<WinfraComboEditor>(Find<InvoiceOptionsControl>(page), "paymentTerms");
					// The combo items are Choice values holding entity IDs, so the index is found
					// by comparing each Value with the terms' ID. Selecting it sets the invoice
					// options' default terms.
					paymentTerms.SelectedIndex = Enumerable.Range(0, paymentTerms.Items.Count)
						.Single(i => Equals(((BoundControlBase.Choice) paymentTerms.Items[i]).Value, terms.ID));
					Assert.Same(terms, profile.InvoiceOptions.PaymentTerms);
				}

				Invoice invoice = null;
				db.Session.ExecTransactionally(delegate {
					invoice = (Invoice) db.Session.CreateObject(typeof(Invoice), profile, profile.InvoiceOptions.NumberSeries);
				});
				// A new invoice takes the default terms. Fourteen days of credit make its due date
				// the invoice date plus 14 days.
				Assert.Equal(terms.Name, invoice.PaymentTerms.Name);
				Assert.Equal(14, invoice.PaymentTerms.DaysCredit);
				Assert.Equal(invoice.Date.AddDays(14), invoice.DateDue);
			}
		}

		/// <summary>A function inserted into the payment terms text is stored without the text box being left.</summary>
		[Fact]
		public void FunctionInsertedIntoPaymentTermsTextIsStored()
		{
			using (var db = new FfDatabase())
			{
				db.CreateCompanyProfile("Functions Ltd");
				ProgramContext.Use(db);
				using (Form form = Show(new DocumentOptionsControl()))
				{
					var page = Find<DocumentOptionsControl>(form);
					page.ActivatePaymentTerms();
					Application.DoEvents();
					var termsPage = Find<PaymentTermsControl>(page);
					termsPage.List.OnToolClick("New");
					Application.DoEvents();
					var editor = Find<EditPaymentTermsControl>(termsPage);
					Find<Button>(editor, "insertFunction").PerformClick();
					// The button inserts the first of GetPaymentTermsFunctions in square brackets.
					// The terms' Text already holds it without the focus moving.
					Assert.Contains("[" + DocumentReportContext.GetPaymentTermsFunctions()[0] + "]", ((PaymentTerms) editor.EditingObject).Text);
				}
			}
		}

		[Fact]
		public void EmptyDaysOfCreditStayEmptyWhenTheTermsAreSaved()
		{
			using (var db = new FfDatabase())
			{
				CompanyProfile profile = db.CreateCompanyProfile("Reminders Ltd");
				ProgramContext.Use(db);
				ReminderTerms terms;
				using (Form form = Show(new ReminderTermsControl()))
				{
					Find<ReminderTermsControl>(form).List.OnToolClick("New");
					Application.DoEvents();
					var editor = Find<EditReminderTermsControl>(form);
					terms = (ReminderTerms) editor.EditingObject;
					// New reminder terms start with no days of credit, and only the fee is set.
					// After the form is disposed, DaysCredit must still be null rather than 0.
					Assert.Null(terms.DaysCredit);
					Find<WinfraNumericEditor>(editor, "fee").Value = 5m;
				}
				Assert.Equal(5m, terms.Fee);
				Assert.Null(terms.DaysCredit);
			}
		}

		/// <summary>
		/// Deleted terms leave the list and the editor, so nothing more is written to them.
		/// </summary>
		[Fact]
		public void DeletedTermsAreNoLongerEdited()
		{
			using (var db = new FfDatabase())
			{
				CompanyProfile profile = db.CreateCompanyProfile("Deleting Ltd");
				ProgramContext.Use(db);
				using (Form form = Show(new ReminderTermsControl()))
				{
					var list = Find<ReminderTermsControl>(form).List;
					list.OnToolClick("New");
					Application.DoEvents();
					var editor = Find<EditReminderTermsControl>(form);
					var terms = (ReminderTerms) editor.EditingObject;
					// Delete on the list removes the terms from the profile and clears the editor.
					// It also disables Delete, since no terms are chosen any more.
					list.OnToolClick("Delete");
					Application.DoEvents();
					Assert.DoesNotContain(terms, profile.ReminderTerms.Cast<ReminderTerms>());
					Assert.Null(editor.EditingObject);
					Assert.False(Find<ToolStrip>(form).Items["Delete"].Enabled);
				}
			}
		}

		[Fact]
		public void ChangedVatCodeRateIsTheRateOfTheNextItemLine()
		{
			using (var db = new FfDatabase())
			{
				CompanyProfile profile = db.CreateCompanyProfile("Rates Ltd");
				db.StoreLicense(profile);
				ProgramContext.Use(db);
				Country uk = profile.Country;
				VatCode standard = db.Service<VatService>().GetCode(uk.DefaultVatZone, uk.DefaultVatGroup, DateTime.Today, false);
				// The default zone and group for today give the standard code at 0.2. The grid
				// shows rates in percent, so typing 21 must leave a rate of 0.21.
				Assert.Equal(0.2m, standard.Rate);
				using (Form form = Show(new VatControl()))
				{
					DataGridView grid = Find<WinfraGrid>(Find<VatCodesControl>(form));
					int row = Enumerable.Range(0, grid.RowCount).Single(i => Equals(grid.Rows[i].Cells["ID"].Value, standard.ID));
					grid.CurrentCell = grid.Rows[row].Cells["RatePercent"];
					grid.Rows[row].Cells["RatePercent"].Value = 21m;
					// Leaving the row saves it.
					grid.CurrentCell = grid.Rows[row == 0 ? 1 : 0].Cells["Name"];
					Application.DoEvents();
				}
				Assert.Equal(0.21m, standard.Rate);

				Invoice invoice = null;
				SalesItem item = null;
				db.Session.ExecTransactionally(delegate {
					invoice = (Invoice) db.Session.CreateObject(typeof(Invoice), profile, profile.InvoiceOptions.NumberSeries);
					item = invoice.AppendNewItem();
					item.Quantity = 1;
					item.UnitPrice = 100m;
					item.VatGroup = uk.DefaultVatGroup;
				});
				Assert.Equal(0.21m, item.VatCode.Rate);
				// One line of 1 × 100 at the new 21% rate gives a VAT total of 21.
				Assert.Equal(21m, invoice.VatTotal);
			}
		}

		[Fact]
		public void VatCodeTypedWithItsRateInTheAddRowIsStoredWithThatRate()
		{
			using (var db = new FfDatabase())
			{
				CompanyProfile profile = db.CreateCompanyProfile("Codes Ltd");
				ProgramContext.Use(db);
				using (Form form = Show(new VatControl()))
				{
					DataGridView grid = Find<WinfraGrid>(Find<VatCodesControl>(form));
					// The last row is the grid's add row, where a new code is typed. A rate of "5"
					// in percent is stored as 0.05.
					int addRow = grid.RowCount - 1;
					grid.Focus();
					foreach (var typed in new[] { new[] { "Name", "Reduced" }, new[] { "RatePercent", "5" } })
					{
						grid.CurrentCell = grid.Rows[addRow].Cells[typed[0]];
						grid.BeginEdit(true);
						grid.EditingControl.Text = typed[1];
						grid.EndEdit();
					}
					// Leaving the row saves it.
					grid.CurrentCell = grid.Rows[0].Cells["Name"];
					Application.DoEvents();
				}
				// Single fails unless exactly one VAT code named "Reduced" was stored by leaving
				// the add row.
				VatCode code = db.Session.CreateQuery("Select VatCode Where {Name} = 'Reduced'").Execute().Cast<VatCode>().Single();
				Assert.Equal(0.05m, code.Rate);
			}
		}

		[Fact]
		public void UnitInUseIsNotRemoved()
		{
			using (var db = new FfDatabase())
			{
				CompanyProfile profile = db.CreateCompanyProfile("Units Ltd");
				ProgramContext.Use(db);
				using (Form form = Show(new PricesControl()))
				{
					var units = Find<UnitListControl>(form);
					Find<TextBox>(units, "code").Text = "box";
					// The unit is added through the page's code box and its add button. A product
					// is then given that unit, yet Delete stays enabled for it.
					Find<Button>(units, "add").PerformClick();
					Application.DoEvents();
					Unit box = profile.Units.Cast<Unit>().Single(u => u.Code == "box");
					Product product = null;
					db.Session.ExecTransactionally(delegate {
						product = db.Service<CreationService>().Product(profile, "P1");
						product.Unit = box;
					});

					DataGridView grid = Find<WinfraGrid>(units);
					int row = Enumerable.Range(0, grid.RowCount).Single(i => Equals(grid.Rows[i].Cells["ID"].Value, box.ID));
					grid.CurrentCell = grid.Rows[row].Cells["Name"];
					Application.DoEvents();
					Assert.True(units.DeleteEnabled);

					// The confirmation is answered Yes.
					var answer = new Timer { Interval = 100 };
					// Every tick sets Yes on each modal form other than the test window, because
					// OnToolClick shows its confirmation modally and waits. The timer is stopped
					// afterwards so it answers no later dialog.
					answer.Tick += delegate {
						foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
							if (open != form && open.Modal)
								open.DialogResult = DialogResult.Yes;
					};
					answer.Start();
					units.Controller.OnToolClick("Delete");
					answer.Stop();

					// Delete takes the unit out of the company's list; the unit itself, which the
					// product refers to, is not removed.
					Assert.DoesNotContain(box, profile.Units.Cast<Unit>());
					Assert.False(units.DeleteEnabled);
					Assert.Equal(DataObjectState.Persisted, box.State);
					Assert.Same(box, product.Unit);
					Assert.Equal("box", product.Unit.Code);
				}
			}
		}

		private static Form Show(Control page)
		{
			var form = new Form { Width = 900, Height = 600 };
			page.Dock = DockStyle.Fill;
			form.Controls.Add(page);
			form.Show();
			Application.DoEvents();
			return form;
		}

		private static T Find<T>(Control root, string name = null) where T : Control
		{
			// Searches depth first and returns the first control of type T whose Name matches, or
			// the first of type T when no name is given. It returns null when nothing matches, so
			// a missing control shows up as a null reference rather than an exception here.
			foreach (Control child in root.Controls)
			{
				if (child is T && (name == null || child.Name == name))
					return (T) child;
				T found = Find<T>(child, name);
				if (found != null)
					return found;
			}
			return null;
		}
	}
}
