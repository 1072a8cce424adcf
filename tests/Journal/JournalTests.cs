/*
 * Drives the Journals area through JournalsWindow the way a user would. Each test builds an
 * FfDatabase with a licensed company profile and stores customers and sent invoices inside
 * transactions. It then opens the window, selects rows and clicks toolbar tools. Dialogs a tool
 * opens are handled by the Answer callback, which the window's timer calls once for each new form,
 * while the test polls with WaitFor until the expected objects exist. Results are read back
 * through All<T>, and the export test reads the written .xls with NPOI.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Alrato.Ff.App.UI.Documents;
using Alrato.Ff.App.UI.Journal;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Services;
using Alrato.Tests.Support;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace Alrato.Tests.Journal
{
	/// <summary>
	/// The Journals area of the program's main window on a test database with the test's
	/// licence and invoices stored by the test; the account's payments and reminders, the documents
	/// journal's period and Excel export, as a user does them.
	/// </summary>
	public class JournalTests
	{
		static Customer CreateCustomer(FfDatabase db, CompanyProfile profile, string name)
		{
			Customer customer = null;
			// The customer is assigned inside the transaction delegate and returned after the
			// transaction completes.
			db.Session.ExecTransactionally(delegate { customer = db.Service<CreationService>().Customer(profile, name); });
			return customer;
		}

		/// <summary>A sent invoice of one item at the net price, dated.</summary>
		static Invoice StoreInvoice(FfDatabase db, CompanyProfile profile, Customer customer, DateTime date, decimal net)
		{
			Invoice invoice = null;
			db.Session.ExecTransactionally(delegate {
				invoice = (Invoice) db.Session.CreateObject(typeof(Invoice), profile, profile.InvoiceOptions.NumberSeries);
				invoice.Customer = customer;
				invoice.Date = date;
				SalesItem item = invoice.AppendNewItem();
				item.Description = "Work";
				item.Quantity = 1;
				item.UnitPrice = net;
				// The tests never assume the gross total equals net; they read AccountAmount or
				// GrossTotal after storing.
				invoice.SetStatus(DocumentStatus.Sent);
			});
			return invoice;
		}

		static T[] All<T>(FfDatabase db)
		{
			// The query text is built from the type's name, e.g. All<Payment> runs "Select
			// Payment". Each call executes a new query, so repeated polling sees newly stored
			// objects.
			return db.Session.CreateQuery("Select " + typeof(T).Name).Execute().Cast<T>().ToArray();
		}

		static void WaitFor(Func<bool> condition)
		{
			DateTime end = DateTime.Now.AddSeconds(15);
			// Pumps messages in 100 ms steps until the condition holds or 15 seconds pass. A
			// timeout returns silently, so the assertions that follow are what report the failure.
			while (!condition() && DateTime.Now < end)
				JournalsWindow.Wait(100);
		}

		/// <summary>Types the amount into the payment window's amount field.</summary>
		static void TypeAmount(RegisterPaymentControl payment, decimal amount)
		{
			// Single throws if the payment view holds no editor named "amount" or more than one.
			var editor = JournalsWindow.Descendants(payment).OfType<AmountEditor>().Single(e => e.Name == "amount");
			editor.Focus();
			editor.Value = amount;
		}

		/// <summary>Types the text into the cell as into its editor.</summary>
		static void Type(DataGridView grid, int row, string column, string text)
		{
			// Opens the cell's editor, sets its text, marks the cell dirty and commits, so the
			// grid handles it as a user's edit rather than a direct Value assignment.
			grid.CurrentCell = grid.Rows[row].Cells[column];
			grid.BeginEdit(true);
			grid.EditingControl.Text = text;
			grid.NotifyCurrentCellDirty(true);
			grid.EndEdit();
		}

		/// <summary>
		/// An invoice of net 100 is paid 40 first, then the remainder. For a total of 100 the
		/// payments would be −40 and −60.
		/// </summary>
		[Fact]
		public void PartOfAnInvoicePaidLeavesTheRestOpenAndASecondPaymentClosesIt()
		{
			using (var db = new FfDatabase()) {
				CompanyProfile profile = db.CreateCompanyProfile("Journal Ltd");
				db.StoreLicense(profile);
				Customer customer = CreateCustomer(db, profile, "Payer");
				Invoice invoice = StoreInvoice(db, profile, customer, DateTime.Today.AddDays(-3), 100m);
				decimal total = invoice.AccountAmount;
				using (var window = new JournalsWindow(db)) {
					var account = window.Show<AccountEntriesControl>();
					JournalsWindow.Select(account, invoice);
					window.Answer = form => {
						var payment = JournalsWindow.ViewOf<RegisterPaymentControl>(form);
						if (payment != null) {
							TypeAmount(payment, 40m);
							JournalsWindow.Press(payment, "ok");
						}
						var difference = JournalsWindow.ViewOf<RegisterPaymentAssignDifferenceControl>(form);
						if (difference != null)
							JournalsWindow.Press(difference, "ok");
					};
					JournalsWindow.Tool(account, "RegisterPayment");
					// Both conditions matter: the payment must be stored and every dialog closed,
					// leaving the shell as the only open form.
					WaitFor(() => All<Payment>(db).Length == 1 && Application.OpenForms.Count == 1);

					Payment first = All<Payment>(db).Single();
					Assert.Equal(-40m, first.AccountAmount);
					// After a partial payment, both the payment and the invoice stay Open.
					Assert.Equal(AccountEntryStatus.Open, first.AccountStatus);
					Assert.Equal(AccountEntryStatus.Open, invoice.AccountStatus);

					// The rest: the invoice and the first payment chosen, the amount is what is left.
					decimal prefilled = 0;
					// Selecting the open invoice together with the open payment makes the payment
					// window prefill the remainder.
					JournalsWindow.Select(account, invoice, first);
					window.Answer = form => {
						var payment = JournalsWindow.ViewOf<RegisterPaymentControl>(form);
						if (payment != null) {
							prefilled = payment.Amount;
							// No amount is typed here, so the prefilled remainder is what gets
							// registered.
							JournalsWindow.Press(payment, "ok");
						}
					};
					JournalsWindow.Tool(account, "RegisterPayment");
					WaitFor(() => All<Payment>(db).Length == 2 && Application.OpenForms.Count == 1);

					Assert.Equal(total - 40m, prefilled);
					Assert.Equal(AccountEntryStatus.Closed, invoice.AccountStatus);
					Assert.All(All<Payment>(db), p => Assert.Equal(AccountEntryStatus.Closed, p.AccountStatus));
					// Sorted ascending, 40 − total comes first whenever total is at least 80; e.g.
					// total 100 gives {−60, −40}.
					Assert.Equal(new[] { 40m - total, -40m }, All<Payment>(db).Select(p => p.AccountAmount).OrderBy(a => a));
				}
			}
		}

		/// <summary>
		/// Pays 2 below the total and books those 2 as cash discount in the difference window. The
		/// window's correctionAmount text must then end with ": 0.00".
		/// </summary>
		[Fact]
		public void PaymentBelowTheTotalWithTheDifferenceAsCashDiscountClosesTheInvoice()
		{
			using (var db = new FfDatabase()) {
				CompanyProfile profile = db.CreateCompanyProfile("Discount Ltd");
				db.StoreLicense(profile);
				Customer customer = CreateCustomer(db, profile, "Prompt Payer");
				Invoice invoice = StoreInvoice(db, profile, customer, DateTime.Today.AddDays(-3), 100m);
				decimal total = invoice.AccountAmount;
				using (var window = new JournalsWindow(db)) {
					var account = window.Show<AccountEntriesControl>();
					JournalsWindow.Select(account, invoice);
					string correction = null;
					window.Answer = form => {
						var payment = JournalsWindow.ViewOf<RegisterPaymentControl>(form);
						if (payment != null) {
							TypeAmount(payment, total - 2m);
							JournalsWindow.Press(payment, "ok");
						}
						var difference = JournalsWindow.ViewOf<RegisterPaymentAssignDifferenceControl>(form);
						if (difference != null) {
							var invoices = JournalsWindow.Descendants(difference).OfType<DataGridView>().Single();
							// Row 0 is the only invoice; the correction text is read after the
							// typed discount is committed.
							Type(invoices, 0, "DiscountAmount", "2");
							correction = JournalsWindow.Descendants(difference).Single(c => c.Name == "correctionAmount").Text;
							JournalsWindow.Press(difference, "ok");
						}
					};
					JournalsWindow.Tool(account, "RegisterPayment");
					WaitFor(() => All<Payment>(db).Length == 1 && Application.OpenForms.Count == 1);

					Assert.EndsWith(": 0.00", correction);
					// The payment is negative on the account: total 100 → paid 98 → AccountAmount
					// −98, which equals 2 − total.
					Assert.Equal(2m - total, All<Payment>(db).Single().AccountAmount);
					CashDiscount discount = All<CashDiscount>(db).Single();
					Assert.Equal(-2m, discount.AccountAmount);
					Assert.Equal(AccountEntryStatus.Closed, invoice.AccountStatus);
					Assert.Equal(AccountEntryStatus.Closed, discount.AccountStatus);
				}
			}
		}

		[Fact]
		public void CreateRemindersMakesOneReminderForTheOverdueInvoiceAndNoneForTheOneNotYetDue()
		{
			using (var db = new FfDatabase()) {
				CompanyProfile profile = db.CreateCompanyProfile("Reminders Ltd");
				db.StoreLicense(profile);
				Customer customer = CreateCustomer(db, profile, "Late Payer");
				// One invoice is 60 days old and one is from today. The DateDue assertion confirms
				// one is past due and the other not yet due, whatever the payment term.
				Invoice overdue = StoreInvoice(db, profile, customer, DateTime.Today.AddDays(-60), 100m);
				Invoice notDue = StoreInvoice(db, profile, customer, DateTime.Today, 50m);
				Assert.True(overdue.DateDue < DateTime.Today && notDue.DateDue > DateTime.Today);
				using (var window = new JournalsWindow(db)) {
					var account = window.Show<AccountEntriesControl>();
					Assert.Equal(2, account.AllItems.Count);
					// The user picks the overdue one (its due date is in the list).
					JournalsWindow.Select(account, overdue);
					DateTime? date = null;
					// Confirms the create-reminders window and records its default date. Any other
					// form is closed through BeginInvoke, so Close runs after the timer handler
					// returns.
					window.Answer = form => {
						var create = JournalsWindow.ViewOf<CreateRemindersControl>(form);
						if (create != null) {
							date = create.Date;
							JournalsWindow.Press(create, "ok");
						}
						else
							form.BeginInvoke((MethodInvoker) form.Close);
					};
					JournalsWindow.Tool(account, "CreateReminders");
					// WaitFor stops at the first reminder; the extra wait gives any further
					// reminder time to be stored, so Single below would catch it.
					WaitFor(() => All<Reminder>(db).Length > 0);
					JournalsWindow.Wait(500);

					Assert.Equal(DateTime.Today, date);
					Reminder reminder = All<Reminder>(db).Single();
					Assert.Equal(new IAccountEntry[] { overdue }, reminder.AccountEntries.Cast<IAccountEntry>().ToArray());
					Assert.Same(reminder, overdue.LastReminder);
					// Only the overdue invoice is linked to the reminder, and the invoice that is
					// not yet due has no LastReminder.
					Assert.Null(notDue.LastReminder);
				}
			}
		}

		/// <summary>An empty journal's tools are off; they are on once a row is there and selected.</summary>
		[Fact]
		public void EmptyJournalsToolsAreOffUntilARowIsSelected()
		{
			using (var db = new FfDatabase()) {
				CompanyProfile profile = db.CreateCompanyProfile("Empty Ltd");
				db.StoreLicense(profile);
				using (var window = new JournalsWindow(db)) {
					var account = window.Show<AccountEntriesControl>();
					ToolStripItemCollection tools = account.Controls.OfType<ToolStrip>().Single().Items;
					Assert.False(tools["CloseSelectedItems"].Enabled || tools["PrintPreviewJournal"].Enabled);

					// The invoice is stored after the journal is already open; WaitFor polls until
					// the journal's AllItems shows it.
					Invoice invoice = StoreInvoice(db, profile, CreateCustomer(db, profile, "Buyer"), DateTime.Today, 10m);
					WaitFor(() => account.AllItems.Count == 1);
					JournalsWindow.Select(account, invoice);
					Assert.True(tools["CloseSelectedItems"].Enabled && tools["PrintPreviewJournal"].Enabled);
				}
			}
		}

		[Fact]
		public void DocumentsJournalOfAPeriodListsOnlyItsInvoicesAndExportsThemToExcel()
		{
			using (var db = new FfDatabase()) {
				CompanyProfile profile = db.CreateCompanyProfile("Period Ltd");
				db.StoreLicense(profile);
				Customer customer = CreateCustomer(db, profile, "Buyer");
				// Last year's invoices straddle March. The 28 Feb and 1 Apr invoices lie outside,
				// while 1 and 31 Mar sit on the bounds, so the filter must include both ends.
				int year = DateTime.Today.Year - 1;
				StoreInvoice(db, profile, customer, new DateTime(year, 2, 28), 10m);
				Invoice first = StoreInvoice(db, profile, customer, new DateTime(year, 3, 1), 20m);
				Invoice second = StoreInvoice(db, profile, customer, new DateTime(year, 3, 31), 30m);
				StoreInvoice(db, profile, customer, new DateTime(year, 4, 1), 40m);
				string file = Path.Combine(Path.GetDirectoryName(db.DatabasePath), "Journal.xls");
				using (var window = new JournalsWindow(db)) {
					var documents = window.Show<DocumentsJournalControl>();
					// Each picker is checked before its value is set; the wait afterwards lets the
					// journal reload for the new period.
					foreach (var pair in new[] { Tuple.Create("from", new DateTime(year, 3, 1)), Tuple.Create("to", new DateTime(year, 3, 31)) }) {
						var picker = JournalsWindow.Descendants(documents).OfType<DateTimePicker>().Single(p => p.Name == pair.Item1);
						picker.Checked = true;
						picker.Value = pair.Item2;
					}
					JournalsWindow.Wait(300);

					var grid = JournalsWindow.Descendants(documents).OfType<DataGridView>().Single();
					// IDs are sorted so the check does not depend on the grid's row order.
					Assert.Equal(new long[] { first.ID, second.ID }, Enumerable.Range(0, grid.RowCount).Select(i => (long) grid.Rows[i].Cells["ID"].Value).OrderBy(id => id));

					// Ignores every form except the Save As dialog, types the path into its
					// editable combo box and clicks its accept button.
					window.Answer = form => {
						if (form.Text != "Save As")
							return;
						JournalsWindow.Descendants(form).OfType<ComboBox>().Single(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
						((Button) form.AcceptButton).PerformClick();
					};
					JournalsWindow.Tool(documents, "ExportToExcel");
					WaitFor(() => File.Exists(file));
				}

				using (var stream = File.OpenRead(file)) {
					ISheet sheet = new HSSFWorkbook(stream).GetSheetAt(0);
					// Rows 1 and 2 must hold the two invoices, with their numbers in column 2 and
					// gross totals in column 8. Row 3 must be absent.
					Assert.Equal(new double[] { first.Number, second.Number }, new[] { 1, 2 }.Select(r => sheet.GetRow(r).GetCell(2).NumericCellValue).OrderBy(n => n));
					Assert.Equal(new double[] { (double) first.GrossTotal, (double) second.GrossTotal }, new[] { 1, 2 }.Select(r => sheet.GetRow(r).GetCell(8).NumericCellValue).OrderBy(n => n));
					Assert.Null(sheet.GetRow(3));
				}
			}
		}
	}
}
