/*
 * Base for journal lists of vouchers filtered by customer and date range. Subclasses build the
 * query string, report and Excel export, while this class reruns the query when the customer,
 * dates or company profile change or a voucher changes. A static handler, attached once by the
 * static constructor, turns EventService batches holding a Voucher subtype into the static
 * VoucherChanged event, which each instance listens to until its Disposer runs. Queries go through
 * ReloadIfVisible with needsReload, and OnVisibleChanged runs a pending one once the view is
 * shown.
 */
using System;
using System.Drawing.Printing;
using System.Windows.Forms;
using DataObjects.NET;
using static DataObjects.NET.Session;
using Alrato.Common;
using Alrato.Data;
using Alrato.Data.Services;
using Alrato.Ff.Core.Entities;
using Infragistics.Excel;
using PerpetuumSoft.Reporting.DOM;
using DisposingHelper=Alrato.Ff.App.Logic.DisposingHelper;
using Alrato.Ff.Core.Reporting;
using Alrato.WinForms;
using Alrato.Ff.App.Logic.Properties;
using Alrato.Ff.Core.Exceptions;
using Customer=Alrato.Ff.Core.Entities.Customer;
using Document=PerpetuumSoft.Reporting.DOM.Document;

namespace Alrato.Ff.App.Logic.Journal
{      
    public abstract class JournalController : ControlControllerBase
    {
        public enum ColumnsMode
        {
            Customer,
            All
        }

        protected Customer customer;
        private bool needsReload;
        protected DateTime? from;
        protected DateTime? to;

        protected abstract Document RenderReport();

        protected abstract string GetQueryString();
        public abstract void ExportToExcel();

        private static event EventHandler VoucherChanged;

        static JournalController()
        {            
            EventService.AfterChanges += EventService_OnAfterChanges;                        
        }

        private static void EventService_OnAfterChanges(BatchEventsArgs e)
        {
            // With no controller subscribed, batches are ignored.
            if(VoucherChanged==null) { return; }
            foreach (ChangeEventArgs args in e.Events)
            {
                // IsSubclassOf is false for Voucher itself, so only derived types count; one match
                // is enough and the rest of the batch is skipped, raising the event at most once
                // per batch.
                if(args.DataObjectType.SourceType.IsSubclassOf(typeof(Voucher)))
                {
                    VoucherChanged(null,EventArgs.Empty);
                    return;
                }
            }
        }

        protected JournalController(IJournalView view) : base(view)
        {
            // The filter starts at the first of January of the current year with no end date, set
            // both in the view and in the field.
            view.From=from=new DateTime(DateTime.Today.Year,1,1);            
            VoucherChanged += OnVoucherChanged;
            Disposer.Register(delegate { VoucherChanged -= OnVoucherChanged; });
        }

        private void OnVoucherChanged(object sender, EventArgs e)
        {
            LoadItems();
        }               

        protected void LoadItems()
        {
            ReloadIfVisible(RunQuery,ref needsReload);
        }

        public override void OnVisibleChanged(EventArgs e)
        {         
            if (View.Visible && needsReload)
            {
                RunQuery();
                needsReload = false;
            }            
            base.OnVisibleChanged(e);
        }

        public IJournalView View
        {
            get { return (IJournalView) base.View; }
        }

        public Customer Customer
        {
            get { return customer; }
            set
            {
                customer = value;
                LoadItems();
                // A null customer shows the columns for all customers.
                View.SetColumnsMode(customer==null ? ColumnsMode.All:ColumnsMode.Customer);
            }
        }

        public DateTime? From
        {
            get { return from; }
            set
            {
                from = value;
                LoadItems();
            }
        }

        public DateTime? To
        {
            get { return to; }
            set
            {
                to = value;
                LoadItems();
            }
        }

        public virtual void OnDoubleClick(Voucher voucher)
        {
            ShellController.OpenVoucher(voucher);
        }

        protected override void OnLoadCompanyProfile(CompanyProfile companyProfile)
        {
            base.OnLoadCompanyProfile(companyProfile);
            LoadItems();
        }

        public void RunQuery()
        {
            // Does nothing while the controller is inactive.
            if (!IsActive) { return; }
            View.SetQueryString(GetQueryString());
        }

        public virtual void OnToolClick(string key)
        {
            // Unknown keys are ignored.
            switch(key)
            {
                case "Delete":
                    DeleteSelectedVouchers();
                    break;
                case "PrintJournal":
                    PrinterSettings printerSettings;
                    // A cancelled print dialog prints nothing.
                    if(!ShellController.ShowPrintDialog(out printerSettings)) { return; }
                    ReportingUtils.PrintDocument(RenderReport(),printerSettings);
                    break;
                case "PrintPreviewJournal":
                    ShellController.ShowPrintPreview(RenderReport());
                    break;
                case "ExportToExcel":
                    ExportToExcel();
                    break;
            }
        }

        public virtual void DeleteSelectedVouchers()
        {
            // All selected vouchers are removed inside one ExecTransactionally call.
            ExecTransactionally(delegate
                                {
                                    foreach (Voucher journalEntry in View.SelectedItems)
                                    {
                                        journalEntry.Remove();
                                    }
            });
        }

        protected string GetDateFilter()
        {
            // Builds " And {Date} >= ..." and " And {Date} <= ..." clauses for the bounds that are
            // set, empty when neither is; the escaped slashes keep a literal slash whatever the
            // culture's date separator, so dates appear as yyyy/MM/dd.
            return (from.HasValue ? " And {Date} >= '" + from.Value.ToString("yyyy\\/MM\\/dd")+"'" : string.Empty) + (to.HasValue ? " And {Date} <= '" + to.Value.ToString("yyyy\\/MM\\/dd")+ "'"  : string.Empty);
        }
    }    
}
