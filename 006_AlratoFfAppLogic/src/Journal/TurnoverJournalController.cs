/*
 * Turnover variant of the documents journal: it lists ITurnoverEntry objects instead of documents
 * and replaces the query, the list report and the Excel export. The status property, tool handling
 * and printing are inherited unchanged. Print and print preview therefore still act only on
 * selected items that are Document instances. The export runs the same query string that
 * GetQueryString builds for the journal.
 */
using DataObjects.NET;
using Alrato.Data;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Services;
using Alrato.Ff.App.Logic.Properties;
using Alrato.WinForms;
using Infragistics.Excel;
using Alrato.Ff.App.Logic.Journal;

namespace Alrato.Ff.App.Logic.Journal
{
  public class TurnoverJournalController : DocumentsJournalController
  {
    #region Constructor

    public TurnoverJournalController(ITurnoverJournalView view)
      : base(view)
    {
    }
    #endregion Constructor

    #region Properties

    public new ITurnoverJournalView View { get { return (ITurnoverJournalView)base.View; } }

    #endregion Properties

    #region Methods

    protected override string GetQueryString()
    {
      var session = Context.CompanyProfile;
      // The status clause is always present: with no status filter it becomes ">= 0", which
      // excludes entries with a negative status value. Example: company 7 with no customer and no
      // status gives "Select ITurnoverEntry Where {CompanyProfile} = 7 And {Status} >= 0" plus the
      // date filter; status 2 gives "... And {Status} = 2".
      return "Select ITurnoverEntry Where {CompanyProfile} = " + (session == null ? "-1" : session.ID.ToString())
        + (customer != null ? " And {Customer} = " + customer.ID : string.Empty)
        + " And {Status} " + (DocumentStatus.HasValue ? "= " + (int)DocumentStatus.Value : ">= " + 0)
        + GetDateFilter();
    }
    /// <summary>
    /// Prepares the report containing all items in the Journal with considering
    /// date and customer filter.
    /// </summary>
    protected override PerpetuumSoft.Reporting.DOM.Document RenderReport()
    {
      // Like the documents journal, the report covers every shown entry, not the selection.
      var items = View.AllItems.CastEnumerable<ITurnoverEntry>();
      var entries = new System.Collections.Generic.List<ITurnoverEntry>(items);
      var rs = Session.GetService<ReportingService>();
      return rs.RenderTurnoverReport(entries);
    }

    #region Export

    public override void ExportToExcel()
    {
      ExportToExcel(sheet =>
      {
        int rn = 0, cn = 0;
        sheet.DefaultColumnWidth = 15 * 256;

        WorksheetRow headerRow = sheet.Rows[rn];
        headerRow.Cells[cn++].Value = Resources.ExportJournalDate;
        headerRow.Cells[cn++].Value = Resources.ExportJournalDocumenType;
        headerRow.Cells[cn++].Value = Resources.ExportJournalDocumentNumber;
        headerRow.Cells[cn++].Value = Resources.ExportJournalStatus;
        headerRow.Cells[cn++].Value = Resources.ExportJournalCustomerNumber;
        // The width is set before cn advances, so the customer name column is 35 characters wide
        // and the others take the 15-character default.
        sheet.Columns[cn].Width = 35 * 256;
        headerRow.Cells[cn++].Value = Resources.ExportJournalCustomerName;
        headerRow.Cells[cn++].Value = Resources.ExportJournalNetTotal;
        headerRow.Cells[cn++].Value = Resources.ExportJournalVatTotal;
        headerRow.Cells[cn++].Value = Resources.ExportJournalGrossTotal;

        sheet.Rows[0].CellFormat.Font.Bold = ExcelDefaultableBoolean.True;

        // The loop casts each result to ITurnoverEntry, which the "Select ITurnoverEntry" query is
        // expected to return.
        var result = Session.CreateQuery(GetQueryString()).Execute(QueryOptions.CreateBulk);
        foreach (ITurnoverEntry turnoverEntry in result)
        {
          cn = 0;
          var row = sheet.Rows[++rn];
          row.Cells[cn++].Value = turnoverEntry.Date;
          row.Cells[cn++].Value = turnoverEntry.VoucherType;
          row.Cells[cn++].Value = turnoverEntry.Number;
          row.Cells[cn++].Value = Alrato.Data.Settings.GetEnumAlias(turnoverEntry.Status);
          var customer = turnoverEntry.Customer;
          row.Cells[cn++].Value = customer == null ? (object)null : customer.Number;
          row.Cells[cn++].Value = customer == null ? (object)null : customer.Name;
          row.Cells[cn].CellFormat.FormatString = Resources.ExcelCurrencyFormat;
          // Every row gets turnover amounts straight from the entry, unlike the documents export,
          // which leaves totals empty for non-sales documents.
          row.Cells[cn++].Value = turnoverEntry.TurnoverNet;
          row.Cells[cn].CellFormat.FormatString = Resources.ExcelCurrencyFormat;
          row.Cells[cn++].Value = turnoverEntry.TurnoverVat;
          row.Cells[cn].CellFormat.FormatString = Resources.ExcelCurrencyFormat;
          row.Cells[cn++].Value = turnoverEntry.TurnoverGross;
        }
      });
    }
    #endregion Export
    #endregion Methods
  }
}
