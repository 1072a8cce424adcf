/*
 * Drives a journal of quotes. The query is filtered by company profile, optional customer, quote
 * status and date, and the Excel export uses the same query. The print and preview actions render
 * the selected quotes into one merged document. After printing, or after printing or exporting
 * from the preview, quotes still in Draft are switched to Sent.
 */
using System.Collections.Generic;
using System.Drawing.Printing;

using Infragistics.Excel;

using PerpetuumSoft.Reporting.DOM;

using Alrato.Ff.App.Logic.Properties;

using Alrato.Ff.Core.Services;

using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Reporting;
using Alrato.Data;

using DataObjects.NET;

namespace Alrato.Ff.App.Logic.Journal
{
	public class QuotesController : JournalController
	{
		/// <summary>
		/// Defaults the status filter to Open and clears the from value on both the controller and
		/// the view.
		/// </summary>
		public QuotesController(IQuotesView view) : base(view)
		{
			from = null;
			View.From = null;
			entryStatusFilter = QuotesStatus.Open;
		}

		public new IQuotesView View
		{
			get { return (IQuotesView)base.View; }
		}

		private QuotesStatus? entryStatusFilter;

		/// <summary>
		/// Setting the filter reloads the list at once. A null value removes the status condition.
		/// </summary>
		public QuotesStatus? EntryStatusFilter
		{
			get
			{
				return entryStatusFilter;
			}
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
			// With profile ID 3 and no customer this gives "Select Quote Where {CompanyProfile} =
			// 3". A missing profile becomes -1.
			string queryString = "Select Quote Where {CompanyProfile} = " + (profile == null ? "-1" : profile.ID.ToString()) + (customer != null ? " And {Customer} = " + customer.ID : "");
			if (entryStatusFilter != null)
				queryString += " and {QuoteStatus} = " + (int)entryStatusFilter;
			return queryString + GetDateFilter();
		}

		/// <summary>
		/// Vrací document report, teoreticky pro všechny 
		/// </summary>
		/// <returns></returns>
		protected override PerpetuumSoft.Reporting.DOM.Document RenderReport()
		{
			// The report covers every item in the list, not only the selected ones.
			IEnumerable<Alrato.Ff.Core.Entities.Document> filteredDocuments = Alrato.Data.Utils.CastEnumerable<Alrato.Ff.Core.Entities.Document>(View.AllItems);
			List<Alrato.Ff.Core.Entities.Document> filteredDocumentsList = new List<Alrato.Ff.Core.Entities.Document>(filteredDocuments);
			return Session.GetService<ReportingService>().RenderQuotesReport(filteredDocumentsList);
		}

		public override void ExportToExcel()
		{
			ExportToExcel(delegate (Worksheet sheet)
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
				sheet.Columns[coIndex].Width = 8960;
				row.Cells[coIndex++].Value = Resources.ExportJournalCustomerName;

				row.Cells[coIndex++].Value = Resources.ExportJournalReminder;
				sheet.Columns[coIndex].Width = 8960;
				row.Cells[coIndex++].Value = Resources.ExportJournalClosingEntries;
				row.Cells[coIndex++].Value = Resources.ExportJournalGrossTotal;

				sheet.Rows[0].CellFormat.Font.Bold = ExcelDefaultableBoolean.True;

				// Rows are filled from the re-run query, starting at row 1 below the bold header.
				foreach (Quote entry in Session.CreateQuery(GetQueryString()).Execute(QueryOptions.ForExport))
				{
					coIndex = 0;
					row = sheet.Rows[++rowIndex];
					row.Cells[coIndex++].Value = entry.Date;
					row.Cells[coIndex++].Value = entry.VoucherType;
					row.Cells[coIndex++].Value = entry.Number;
					row.Cells[coIndex++].Value = Alrato.Data.Settings.GetEnumAlias(entry.Status);

					Customer vouchercustomer = entry.Customer;
					row.Cells[coIndex++].Value = vouchercustomer == null ? (object)null : vouchercustomer.Number;
					row.Cells[coIndex++].Value = vouchercustomer == null ? null : vouchercustomer.Name;
				}
			});
		}

		public override void OnToolClick(string key)
		{
			// The base class handles the toolbar key first, and only the two keys below are added
			// here.
			base.OnToolClick(key);
			switch (key)
			{
				case "PrintPreview":
					ShowPrintPreview();
					break;

				case "Print":
					Print();
					break;
			}
		}

		/// <summary>
		/// Zobrazí náhled tisku faktur. Tiskne se vybraných a nebo všech tiskových dokumentů.
		/// </summary>
		public void ShowPrintPreview()
		{
			// vybereme seznam entit, které jsou tisknutelné
			List<Voucher> documentsToRender = GetPrintableDocuments();

			// zobrazíme náhled a budymerovat k němu i aktualizaci stavu
			PrintPreviewController controller = this.ShellController.ShowPrintPreview(RenderSelectedDocuments(documentsToRender));
			// Status changes only when the preview reports a print or an export. Closing the
			// preview without either leaves the quotes in Draft.
			controller.Printed += delegate
			{
				UpdateDocumentStatus(documentsToRender);
			};
			controller.Exported += delegate
			{
				UpdateDocumentStatus(documentsToRender);
			};
		}

		/// <summary>
		/// Vybere tisknutelé dokumenty.
		/// </summary>
		/// <returns></returns>
		private List<Voucher> GetPrintableDocuments()
		{
			// Keeps only Quote instances from the selection, so other selected vouchers are
			// neither rendered nor updated.
			return View.SelectedItems.FindAll(delegate(Voucher v)
			{
				return v is Quote;
			});
		}

		/// <summary>
		/// Slouží pro vyrenderovaní dokumentů
		/// </summary>
		/// <param name="documentsToRender"></param>
		/// <returns></returns>
		private PerpetuumSoft.Reporting.DOM.Document RenderSelectedDocuments(IEnumerable<Voucher> documentsToRender)
		{
			PerpetuumSoft.Reporting.DOM.Document mergedDocument = null;

			// Rendering runs inside ExecTransactionally, and the merged result reaches the caller
			// through the captured local variable.
			ExecTransactionally(delegate
			{
				ReportingService reportingService = Session.GetService<ReportingService>();
				List<PerpetuumSoft.Reporting.DOM.Document> documents = new List<PerpetuumSoft.Reporting.DOM.Document>();
				// The cast to Quote holds because callers pass the list already filtered by
				// GetPrintableDocuments.
				foreach (Quote voucher in documentsToRender)
				{
					documents.Add(reportingService.RenderDocument(voucher));
				}

				mergedDocument = ReportingUtils.MergeDocuments(documents);
			 });

			return mergedDocument;
		}

		/// <summary>
		/// Nastaví, že se dokumenty vytiskli.
		/// </summary>
		/// <param name="documents"></param>
		private void UpdateDocumentStatus(IEnumerable<Voucher> documents)
		{
			foreach (Quote document in documents)
			{
				// Only Draft quotes move to Sent, so repeated print or export events change
				// nothing further.
				if (document.Status == DocumentStatus.Draft)
					document.SetStatus(DocumentStatus.Sent);
			}
		}

		public void Print()
		{
			PrinterSettings printerSettings;
			// If the print dialog is not confirmed, nothing is rendered or updated.
			if (this.ShellController.ShowPrintDialog(out printerSettings))
			{
				// The printable list is kept in a variable so that the status update touches
				// exactly the quotes that were printed.
				List<Voucher> documentsToPrint = GetPrintableDocuments();
				ReportingUtils.PrintDocument(RenderSelectedDocuments(documentsToPrint), printerSettings);

				// a zaktualizujeme stav
				ExecTransactionally(delegate
				{
					UpdateDocumentStatus(documentsToPrint);
				});
			}
		}
	}
}
