/*
 * Journal of the active company's documents, filtered by customer, by the inherited date filter
 * and by an optional document status. Setting DocumentStatus reloads the list at once. Printing
 * and print preview take the selected items that are Document instances, render each one and merge
 * them into a single report. Once they are printed, or printed or exported from the preview,
 * drafts move to Sent. RenderReport builds a list report from all shown items, and the Excel
 * export runs GetQueryString again, so the file holds every document that matches the current
 * filters.
 */
using System.Collections.Generic;
using System.Drawing.Printing;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Reporting;
using Alrato.Ff.Core.Services;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.App.Logic.Properties;
using Alrato;
using DataObjects.NET;
using Alrato.Data;
using Alrato.WinForms;
using Infragistics.Excel;

namespace Alrato.Ff.App.Logic.Journal
{
  public class DocumentsJournalController : JournalController
  {
    /// <summary>
    /// Null means no status filter.
    /// </summary>
    private DocumentStatus? documentStatus;

    #region Constructor

    public DocumentsJournalController(IDocumentsJournalView view)
      : base(view)
    {
    }

    #endregion Constructor

    #region Properties

    public new IDocumentsJournalView View { get { return (IDocumentsJournalView)base.View; } }

    public DocumentStatus? DocumentStatus
    {
      get { return documentStatus; }
      // Every assignment reloads, even when the value is unchanged.
      set { documentStatus = value; LoadItems(); }
    }

    #endregion Properties

    #region Methods

    protected override string GetQueryString()
    {
      var session = Context.CompanyProfile;
      // With no active company, ID -1 is used so the company clause stays in the query. Example:
      // company 7, customer 12 and a status whose int value is 1 give "Select Document Where
      // {CompanyProfile} = 7 And {Customer} = 12 And {Status} = 1" followed by the date filter.
      return "Select Document Where {CompanyProfile} = " + (session == null ? "-1" : session.ID.ToString())
        + (customer != null ? " And {Customer} = " + customer.ID : string.Empty)
        + (documentStatus.HasValue ? " And {Status} = " + (int)documentStatus.Value : string.Empty)
        + GetDateFilter();
    }

    #region ShellController Interaction

    public override void OnToolClick(string key)
    {
      // The base class handles its own keys first; only the two print keys are added here.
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

    #endregion ShellController Interaction

    #region PrintController

    /// <summary>
    /// Renders the a report containing all Documents in a the journal considering the 
    /// generic filters (Date and Customer) and a specific filter (DocumentStatus).
    /// </summary>
    protected override PerpetuumSoft.Reporting.DOM.Document RenderReport()
    {
      // Uses all items in the view, not just the selection, so the report matches what the journal
      // shows.
      var items = View.AllItems.CastEnumerable<Document>();
      var documents = new List<Document>(items);
      var rs = Session.GetService<ReportingService>();
      return rs.RenderDocumentsReport(documents);
    }

    public void Print()
    {
      PrinterSettings printerSettings;
      // Nothing is rendered or changed if the print dialog is cancelled.
      if (ShellController.ShowPrintDialog(out printerSettings))
      {
        var documents = GetPrintableDocuments();
        ReportingUtils.PrintDocument(RenderSelectedDocuments(documents), printerSettings);
        // Statuses change only after the print call returns, inside a transaction of their own.
        ExecTransactionally((DataObjects.NET.Session.TransactionalOperation)delegate { UpdateDocumentStatus(documents); });
      }
    }

    public void ShowPrintPreview()
    {
      var documents = GetPrintableDocuments();
      var pc = ShellController.ShowPrintPreview(RenderSelectedDocuments(documents));
      // In preview, drafts become Sent only if the user prints or exports from the preview window;
      // closing it without either leaves them unchanged.
      pc.Printed += delegate { UpdateDocumentStatus(documents); };
      pc.Exported += delegate { UpdateDocumentStatus(documents); };
    }

    private List<Voucher> GetPrintableDocuments()
    {
      // Selected vouchers that are not Document instances are dropped, so they are neither printed
      // nor updated.
      return View.SelectedItems.FindAll(v => v is Document);
    }

    private void UpdateDocumentStatus(IEnumerable<Voucher> documents)
    {
      // The loop casts each element to Document, so callers must pass only documents, as
      // GetPrintableDocuments guarantees.
      foreach (Document document in documents)
      {
        // Only Draft moves to Sent; documents already in another status keep it.
        if (document.Status == Alrato.Ff.Core.Entities.DocumentStatus.Draft)
        {
          document.SetStatus(Alrato.Ff.Core.Entities.DocumentStatus.Sent);
        }
      }
    }

    private PerpetuumSoft.Reporting.DOM.Document RenderSelectedDocuments(IEnumerable<Voucher> documentsToRender)
    {
      PerpetuumSoft.Reporting.DOM.Document mergedDocument = null;
      // Rendering runs in a transaction, and the merged result leaves the delegate through the
      // captured local.
      ExecTransactionally((DataObjects.NET.Session.TransactionalOperation)delegate
      {
        var rs = Session.GetService<ReportingService>();
        var documents = new List<PerpetuumSoft.Reporting.DOM.Document>();
        foreach (Document document in documentsToRender)
        {
          documents.Add(rs.RenderDocument(document));
        }
        mergedDocument = ReportingUtils.MergeDocuments(documents);
      });
      return mergedDocument;
    }

    #endregion PrintController

    #region Export

    public override void ExportToExcel()
    {
      ExportToExcel(sheet =>
        {
          int rn = 0, cn = 0;
          // Excel widths are in 1/256ths of a character, so 15 * 256 is 15 characters wide.
          sheet.DefaultColumnWidth = 15 * 256;

          WorksheetRow headerRow = sheet.Rows[rn];
          headerRow.Cells[cn++].Value = Resources.ExportJournalDate;
          headerRow.Cells[cn++].Value = Resources.ExportJournalDocumenType;
          headerRow.Cells[cn++].Value = Resources.ExportJournalDocumentNumber;
          headerRow.Cells[cn++].Value = Resources.ExportJournalStatus;
          headerRow.Cells[cn++].Value = Resources.ExportJournalCustomerNumber;
          // The width is set before cn moves on, so it applies to column 5, the customer name,
          // which becomes 35 characters wide.
          sheet.Columns[cn].Width = 35 * 256;
          headerRow.Cells[cn++].Value = Resources.ExportJournalCustomerName;
          headerRow.Cells[cn++].Value = Resources.ExportJournalNetTotal;       
          headerRow.Cells[cn++].Value = Resources.ExportJournalVatTotal;
          headerRow.Cells[cn++].Value = Resources.ExportJournalGrossTotal;

          sheet.Rows[0].CellFormat.Font.Bold = ExcelDefaultableBoolean.True;

          // The query is run again rather than reading the view, so the export covers every
          // matching document, selected or not.
          var result = Session.CreateQuery(GetQueryString()).Execute(QueryOptions.CreateBulk);
          foreach (Document document in result)
          {
            cn = 0;
            // The pre-increment puts the first document on row 1, below the header.
            var row = sheet.Rows[++rn];
            row.Cells[cn++].Value = document.Date;
            row.Cells[cn++].Value = document.VoucherType;
            row.Cells[cn++].Value = document.Number;
            row.Cells[cn++].Value = Alrato.Data.Settings.GetEnumAlias(document.Status);
            var customer = document.Customer;
            row.Cells[cn++].Value = customer == null ? (object)null : customer.Number;
            row.Cells[cn++].Value = customer == null ? (object)null : customer.Name;
            // Documents that are not SalesDocument get empty total cells, but those cells still
            // carry the currency format.
            var salesDocument = document as SalesDocument;
            row.Cells[cn].CellFormat.FormatString = Resources.ExcelCurrencyFormat;
            row.Cells[cn++].Value = salesDocument == null ? (object)null : salesDocument.NetTotal;
            row.Cells[cn].CellFormat.FormatString = Resources.ExcelCurrencyFormat;
            row.Cells[cn++].Value = salesDocument == null ? (object)null : salesDocument.VatTotal;
            row.Cells[cn].CellFormat.FormatString = Resources.ExcelCurrencyFormat;
            row.Cells[cn++].Value = salesDocument == null ? (object)null : salesDocument.GrossTotal;
          }
        });
    }

    #endregion Export

    #endregion Methods
  }
}
