/*
 * Drives a journal of account entries for the current company profile, optionally narrowed to one
 * customer, an entry status and a date filter. GetQueryString builds the query text, and both the
 * item list and the Excel export run it. OnToolClick routes toolbar keys to closing, payment,
 * reminder and reopen actions. The payment and reminder actions open modal dialogs through
 * ShellController.BootStrapper, prefill them from the current selection and read results back
 * after ShowDialog returns.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using Infragistics.Excel;

using PerpetuumSoft.Reporting.DOM;

using Alrato.Ff.App.Logic.Properties;

using Alrato.Ff.Core.Services;

using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Reporting;
using Alrato.Data;

using DataObjects.NET;

namespace Alrato.Ff.App.Logic.Journal
{
	public class AccountEntriesController : JournalController
	{
		/// <summary>
		/// Clears the from value on both the controller and the view and defaults the status to
		/// Open, so the first load shows open entries with no from value applied.
		/// </summary>
		public AccountEntriesController(IAccountEntriesView view) : base(view)
        {
			from = null;
			View.From = null;
			entryStatusFilter = AccountEntryStatus.Open;
        }

		public new IAccountEntriesView View
		{
			get { return (IAccountEntriesView)base.View; }
		}

		/// <summary>
		/// A null value means no status condition is added to the query.
		/// </summary>
		private AccountEntryStatus? entryStatusFilter;

		public AccountEntryStatus? EntryStatusFilter
		{
			get
			{
				return entryStatusFilter;
			}
			// Each assignment reloads the list immediately, even when the value is unchanged.
			set
			{
				entryStatusFilter = value;
				LoadItems();
			}
		}

		/// <summary>
		/// Slouží pro získání QueryString
		/// </summary>
		/// <returns></returns>
		protected override string GetQueryString()
		{
			CompanyProfile profile = Context.CompanyProfile;
			// A missing profile becomes -1 in the query. With profile ID 5 and customer ID 12 this
			// gives "Select IAccountEntry Where {CompanyProfile} = 5 And {Customer} = 12".
			string queryString = "Select IAccountEntry Where {CompanyProfile} = " + (profile == null ? "-1" : profile.ID.ToString()) + (customer != null ? " And {Customer} = " + customer.ID : "");
			if (entryStatusFilter != null)
				queryString += " and {AccountStatus} = " + (int)entryStatusFilter;
			return queryString + GetDateFilter();
		}

		public override void OnToolClick(string key)
		{
			// The base class handles its keys first. Keys not listed here are ignored by this
			// switch.
			base.OnToolClick(key);
			switch (key)
			{
				case "CloseSelectedItems":
					CloseSelectedItems();
					break;

				case "RegisterPayment":
					RegisterPayment();
					break;

				case "CreateReminders":
					CreateReminders();
					break;

				case "ReopenSelectdItem":
					ReopenSelectedEntry();
					break;
			}
		}

		private void ReopenSelectedEntry()
		{
			AccountService accountService = Session.GetService<AccountService>();
			foreach (Voucher voucher in View.SelectedItems)
			{
				IAccountEntry entry = (IAccountEntry)voucher;
				// Only Closed entries are reopened. Other selected entries are skipped without any
				// message.
				if (entry.AccountStatus == AccountEntryStatus.Closed)
				{
					accountService.ReOpenAccountEntry(entry);
				}
			}
		}

		/// <summary>
		/// Vrací document report, teoreticky pro všechny 
		/// </summary>
		/// <returns></returns>
		protected override PerpetuumSoft.Reporting.DOM.Document RenderReport()
		{
			// Uses AllItems rather than the selection, so the report covers every entry in the
			// list.
			IEnumerable<IAccountEntry> filteredDocuments = Alrato.Data.Utils.CastEnumerable<IAccountEntry>(View.AllItems);
			List<IAccountEntry> filteredDocumentsList = new List<IAccountEntry>(filteredDocuments);
			return Session.GetService<ReportingService>().RenderAccountReport(filteredDocumentsList);
		}

		/// <summary>
		/// Vytvoří podle celkové částky podle vybraných Faktur a Záloh v kolik upomínky na jeden dokument.
		/// </summary>
		public void CreateReminders()
		{
			ICreateRemindersView view;
			IControlFormView formView = this.ShellController.BootStrapper.CreateViewInWindow<ICreateRemindersView>(out view);
			CreateRemindersController controller = view.Controller;
			// Prepare must run before ShowDialog because the dialog's OnOk creates reminders from
			// the entries passed here.
			controller.Prepare(Alrato.Data.Utils.CastEnumerable<IAccountEntry>(View.SelectedItems)); // sending only selected entries
			formView.ShowDialog(View);

			// A cancelled dialog leaves the controller's initial empty list, so nothing is opened
			// or previewed.
			List<Reminder> createdReminders = controller.CreatedReminders;
			if (createdReminders.Count >= 1)
			{
				// Only the first reminder is opened, but all of them are rendered and merged into
				// one print preview.
				this.ShellController.OpenVoucher(createdReminders[0]);
				ReportingService reportingService = Session.GetService<ReportingService>();
				List<PerpetuumSoft.Reporting.DOM.Document> documents = new List<PerpetuumSoft.Reporting.DOM.Document>();
				foreach (Reminder v in createdReminders)
				{
					documents.Add(reportingService.RenderDocument(v));
				}
				this.ShellController.ShowPrintPreview(ReportingUtils.MergeDocuments(documents));
			}
		}

		public void RegisterPayment()
		{
			IRegisterPaymentView view;

			List<IAccountEntry> items = new List<IAccountEntry>(Alrato.Data.Utils.CastEnumerable<IAccountEntry>(View.SelectedItems));
			// Returns before any window is created when nothing is selected.
			if (items.Count == 0)
				return;

			IControlFormView formView = this.ShellController.BootStrapper.CreateViewInWindow(out view);
			Customer customer = items[0].Customer;
			view.CustomerChooser.SetCustomer(customer);

			decimal amountSum = 0;
			// Only entries whose Customer is the same object as the first entry's are summed. For
			// A 100, A 50 and B 30 with A first, the amount is 150.
			foreach (IAccountEntry ae in items)
			{
				if (ae.Customer == customer)
					amountSum += ae.AccountAmount;
			}

			view.Amount = amountSum;

			// The selection, including entries of other customers, is applied once the dialog has
			// been shown.
			formView.Shown += delegate
			{
				view.AccountEntries.View.SelectItems(items.ConvertAll<Voucher>(delegate(IAccountEntry i) { return (Voucher)i; }));
			};

			formView.ShowDialog(View);
		}

		/// <summary>
		/// Zavře vybrané účetní položky.
		/// </summary>
		public void CloseSelectedItems()
        {
            IEnumerable<IAccountEntry> items = Alrato.Data.Utils.CastEnumerable<IAccountEntry>(View.SelectedItems);

            AccountService accountService = Session.GetService<AccountService>();
            // A zero sum closes the entries without a correction. Otherwise the user is asked, the
            // message shows the negated sum, Yes closes with a correction and No leaves the
            // entries open.
            decimal amount = accountService.SumOfAccountEntries(items, false);

            if (amount == 0)
            {
                accountService.CloseEntries(items, false);
            }
            else
            {
                DialogResult result = MessageBox.Show(View,
                    string.Format(Resources.CreateCorrectionEntryOnClosingItems, -amount),
                    Resources.CorrectionEntryQuestion, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                {
                    accountService.CloseEntries(items, true);
                }
            }
        }

		public override void ExportToExcel()
		{
			ExportToExcel(delegate(Worksheet sheet)
			{
				int rowIndex = 0;
				int coIndex = 0;

				sheet.DefaultColumnWidth = 3840;
				WorksheetRow row = sheet.Rows[rowIndex];
				row.Cells[coIndex++].Value = Resources.ExportJournalDate;
				row.Cells[coIndex++].Value = Resources.ExportJournalDocumenType;
				row.Cells[coIndex++].Value = Resources.ExportJournalDocumentNumber;
				row.Cells[coIndex++].Value = Resources.ExportJournalDateDue;
				row.Cells[coIndex++].Value = Resources.ExportJournalStatus;
				row.Cells[coIndex++].Value = Resources.ExportJournalCustomerNumber;
				// The width is set on the current index before it is incremented, so the customer
				// name and closing entries columns get the wider setting.
				sheet.Columns[coIndex].Width = 8960;
				row.Cells[coIndex++].Value = Resources.ExportJournalCustomerName;

				row.Cells[coIndex++].Value = Resources.ExportJournalReminder;
				sheet.Columns[coIndex].Width = 8960;
				row.Cells[coIndex++].Value = Resources.ExportJournalClosingEntries;
				row.Cells[coIndex++].Value = Resources.ExportJournalGrossTotal;

				sheet.Rows[0].CellFormat.Font.Bold = ExcelDefaultableBoolean.True;

				// The query runs again instead of reading the view, so the export follows the
				// current filters. Data starts at row 1, below the header.
				foreach (IAccountEntry entry in Session.CreateQuery(GetQueryString()).Execute(QueryOptions.ForExport))
				{
					coIndex = 0;
					row = sheet.Rows[++rowIndex];
					row.Cells[coIndex++].Value = entry.Date;
					row.Cells[coIndex++].Value = entry.VoucherType;
					row.Cells[coIndex++].Value = entry.Number;
					// Due date is read by reflection only for an Invoice or a Reminder. Other
					// entries get an empty cell.
					row.Cells[coIndex++].Value = entry is Invoice || entry is Reminder ? entry.GetType().GetProperty("DateDue").GetValue(entry, null) : null;
					Alrato.Ff.Core.Entities.Document document = entry as Alrato.Ff.Core.Entities.Document;
					row.Cells[coIndex++].Value = document == null ? (object)null : Alrato.Data.Settings.GetEnumAlias(document.Status);

					Customer vouchercustomer = entry.Customer;
					row.Cells[coIndex++].Value = vouchercustomer == null ? (object)null : vouchercustomer.Number;
					row.Cells[coIndex++].Value = vouchercustomer == null ? null : vouchercustomer.Name;

					Reminder voucherReminder = entry.LastReminder;
					row.Cells[coIndex++].Value = voucherReminder == null ? null : voucherReminder.Name;

					row.Cells[coIndex++].Value = entry.ClosingEntriesNames;
					// The currency format is set on the gross total cell before its value is
					// written.
					row.Cells[coIndex].CellFormat.FormatString = Resources.ExcelCurrencyFormat;
					row.Cells[coIndex++].Value = entry.AccountAmount;
				}
			});
		}
	}
}
