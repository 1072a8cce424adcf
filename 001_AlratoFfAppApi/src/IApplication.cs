/*
 * Defines the application surface handed to plugins in their Initialize call: a typed repository
 * for each document kind plus a combined document repository, the plugin and action catalogs, the
 * GUI areas, and reporting on PerpetuumSoft report documents through preview, printing or a render
 * site.
 */
using System;
using System.Drawing.Printing;
using PerpetuumSoft.Reporting.DOM;
using PerpetuumSoft.Reporting.Rendering;

namespace Alrato.Ff.App.Api
{
    public delegate void TransactionalActionHandler();

    /// <summary>
    /// Progress callback taking the current step, the maximum and a status text.
    /// </summary>
    public delegate void ReportProgressHandler(int current, int maximum, string text);

    /// <summary>
    /// Represents a print preview dialog.
    /// </summary>
    public interface IPrintPreviewDialog
    {
        event EventHandler Printed;
        event EventHandler Exported;
    }

    public interface IReporting
    {
        IPrintPreviewDialog ShowPrintPreview(PerpetuumSoft.Reporting.DOM.Document reportDocument);

        void Print(PerpetuumSoft.Reporting.DOM.Document reportDocument, PrinterSettings printerSettings);

        IRenderSite CreateRenderSite();
    }

    public interface IApplication
    {
        /// <summary>
        /// Runs the given parameterless delegate inside a transaction.
        /// </summary>
        void RunInTransaction(TransactionalActionHandler action);

        IInvoiceRepository Invoices { get; }

        ICreditNoteRepository CreditNotes { get; }

        IQuoteRepository Quotes { get; }

        ISalesOrderRepository SalesOrders { get; }

        IDeliveryNoteRepository DeliveryNotes { get; }

        IReminderRepository Reminders { get; }

        IDocumentRepository Documents { get; }

        IPluginCatalog Plugins { get; }

        IActionCatalog Actions { get; }

        IReporting Reporting { get; }

        IGuiAreaCollection GuiAreas { get; }
    }
}
