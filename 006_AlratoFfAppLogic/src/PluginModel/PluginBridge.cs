/*
 * Serves as the application object handed to plugins. It builds the tree of named GUI areas once
 * at construction and creates each document repository on first use. It also forwards printing,
 * preview, rendering and transactions to the shell and data layer, and keeps the registered
 * plugins and the action catalog. Plugins are initialized as they register, and OnInitialized
 * later notifies every registered plugin in registration order. Entities reach plugins as wrappers
 * from an EntityWrapperContext.
 */
using System;
using System.Collections.Generic;
using Alrato.Common;
using Alrato.Data;
using Alrato.Ff.App.Api;
using Alrato.Ff.App.Logic.Documents;
using Alrato.Ff.App.Logic.Journal;
using Alrato.Ff.App.Logic.Settings;
using Alrato.Ff.Core;
using PerpetuumSoft.Reporting.DOM;
using PerpetuumSoft.Reporting.Rendering;
using Alrato.Ff.Core.Reporting;
using static DataObjects.NET.Session;
using System.Windows.Forms;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.PluginModel
{
    public class PluginBridge : IApplication, IReporting
    {
        private readonly BootStrapper bootStrapper;
        /// <summary>
        /// Repository fields stay null until their property is first read, then hold one instance
        /// for the bridge's lifetime.
        /// </summary>
        private InvoiceRepository invoices;
        private CreditNoteRepository creditNotes;
        private QuoteRepository quotes;
        private SalesOrderRepository salesOrders;
        private DeliveryNoteRepository deliveryNotes;
        private ReminderRepository reminders;
        private DocumentRepository documents;

        public PluginBridge(BootStrapper bootStrapper)
        {
            this.bootStrapper = bootStrapper;
            InitializeGuiAreas();
        }


        /// <summary>
        /// Builds six top-level areas: Documents with six children, Journals with three, Customers,
        /// Products and Statistics with none, and Settings with seven. Every view is reached
        /// through a delegate that reads bootStrapper.Shell only when invoked, so the shell and its
        /// controllers need not exist while the bridge is being constructed.
        /// </summary>
        private void InitializeGuiAreas()
        {
            // The shell is wrapped twice: IShellView gives access to the controllers, while
            // ICompositeView is the parent type each top-level area needs.
            var shellView = new LazyReferenceDelegate<IShellView>(() => bootStrapper.Shell);
            var shellViewC = new LazyReferenceDelegate<ICompositeView>(() => bootStrapper.Shell);
            // Three delegates cover the same documents view, one per role: child of the shell,
            // parent of the document areas, and source of the per-document controllers.
            var lazyControl = new LazyReferenceDelegate<IControlView>(() => shellView().DocumentsController.View);
            var lazyDocumentsView = new LazyReferenceDelegate<ICompositeView>(() => shellView().DocumentsController.View);
            var lazyDocumentsViewB = new LazyReferenceDelegate<IDocumentsView>(() => shellView().DocumentsController.View);
            var root_Documents = CreateGuiArea(WellknownGuiAreas.Documents, shellViewC, lazyControl);

            var root_Documents_Areas = root_Documents.Areas;
            // Each child lambda resolves its controller's view at call time, so the child area
            // shows or hides that view inside the documents view.
            root_Documents_Areas.AddArea(CreateGuiArea(WellknownGuiAreas.DocumentsAreas.Invoice, lazyDocumentsView, () => lazyDocumentsViewB().InvoiceController.View));
            root_Documents_Areas.AddArea(CreateGuiArea(WellknownGuiAreas.DocumentsAreas.CreditNote, lazyDocumentsView, () => lazyDocumentsViewB().CreditNoteController.View));
            root_Documents_Areas.AddArea(CreateGuiArea(WellknownGuiAreas.DocumentsAreas.Quote, lazyDocumentsView, () => lazyDocumentsViewB().QuoteController.View));
            root_Documents_Areas.AddArea(CreateGuiArea(WellknownGuiAreas.DocumentsAreas.SalesOrder, lazyDocumentsView, () => lazyDocumentsViewB().SalesOrderController.View));
            root_Documents_Areas.AddArea(CreateGuiArea(WellknownGuiAreas.DocumentsAreas.DeliveryNote, lazyDocumentsView, () => lazyDocumentsViewB().DeliveryNoteController.View));
            root_Documents_Areas.AddArea(CreateGuiArea(WellknownGuiAreas.DocumentsAreas.Reminder, lazyDocumentsView, () => lazyDocumentsViewB().ReminderController.View));

            // Journals and Settings follow the same three-role pattern as Documents.
            var lazyJournalsView = new LazyReferenceDelegate<ICompositeView>(() => shellView().JournalsController.View);
            var lazyJournals = new LazyReferenceDelegate<IControlView>(() => shellView().JournalsController.View);
            var lazyJournalsViewB = new LazyReferenceDelegate<IJournalsView>(() => shellView().JournalsController.View);
            var root_Journals = CreateGuiArea(WellknownGuiAreas.Journals, shellViewC, lazyJournals);
            var root_Journals_Areas = root_Journals.Areas;
            root_Journals_Areas.AddArea(CreateGuiArea(WellknownGuiAreas.JournalsAreas.Turnover, lazyJournalsView, () => lazyJournalsViewB().TurnoverController.View));
            root_Journals_Areas.AddArea(CreateGuiArea(WellknownGuiAreas.JournalsAreas.Documents, lazyJournalsView, () => lazyJournalsViewB().DocumentsController.View));
            root_Journals_Areas.AddArea(CreateGuiArea(WellknownGuiAreas.JournalsAreas.Account, lazyJournalsView, () => lazyJournalsViewB().AccountEntriesController.View));

            // Areas without children take their view straight from the shell's controller.
            var root_Customers = CreateGuiArea(WellknownGuiAreas.Customers, shellViewC, () => shellView().CustomersController.View);

            var root_Products = CreateGuiArea(WellknownGuiAreas.Products, shellViewC, () => shellView().ProductsController.View);

            var root_Statistics = CreateGuiArea(WellknownGuiAreas.Statistics, shellViewC, () => shellView().StatisticsController.View);

            var lazySettingsView = new LazyReferenceDelegate<ICompositeView>(() => shellView().SettingsController.View);
            var lazySettings = new LazyReferenceDelegate<IControlView>(() => shellView().SettingsController.View);
            var lazySettingsViewB = new LazyReferenceDelegate<ISettingsView>(() => shellView().SettingsController.View);
            var root_Settings = CreateGuiArea(WellknownGuiAreas.Settings, shellViewC, lazySettings);
            var root_Settings_Areas = root_Settings.Areas;
            root_Settings_Areas.AddArea(CreateGuiArea(WellknownGuiAreas.SettingsAreas.CompanyInfo, lazySettingsView, () => lazySettingsViewB().CompanyInfo.View));
            root_Settings_Areas.AddArea(CreateGuiArea(WellknownGuiAreas.SettingsAreas.DocumentLayout, lazySettingsView, () => lazySettingsViewB().DocumentLayout.View));
            root_Settings_Areas.AddArea(CreateGuiArea(WellknownGuiAreas.SettingsAreas.DocumentOptions, lazySettingsView, () => lazySettingsViewB().DocumentOptions.View));
            root_Settings_Areas.AddArea(CreateGuiArea(WellknownGuiAreas.SettingsAreas.NumberSeries, lazySettingsView, () => lazySettingsViewB().NumberSeries.View));
            root_Settings_Areas.AddArea(CreateGuiArea(WellknownGuiAreas.SettingsAreas.Vat, lazySettingsView, () => lazySettingsViewB().Vat.View));
            root_Settings_Areas.AddArea(CreateGuiArea(WellknownGuiAreas.SettingsAreas.Prices, lazySettingsView, () => lazySettingsViewB().Prices.View));
            root_Settings_Areas.AddArea(CreateGuiArea(WellknownGuiAreas.SettingsAreas.General, lazySettingsView, () => lazySettingsViewB().General.View));

            // This order is the order plugins see when enumerating or indexing GuiAreas.
            GuiAreas = new GuiAreaCollection(
                root_Documents,
                root_Journals,
                root_Customers,
                root_Products,
                root_Statistics,
                root_Settings);
        }

        /// <summary>
        /// Ties an area's visibility to its parent composite. Reading asks the parent whether the
        /// child view is visible, and writing asks the parent to show or hide that view. Both
        /// delegates are invoked anew on each access.
        /// </summary>
        private static GuiArea CreateGuiArea(string name, LazyReferenceDelegate<ICompositeView> parentView, LazyReferenceDelegate<IControlView> view)
        {
            return new GuiArea(
                name,
                () => parentView().IsVisible(view()),
                visible => parentView().SetVisible(view(), visible));
        }

        /// <summary>
        /// Gives the repositories access to the shell, from which DocumentRepository reads the
        /// current company profile.
        /// </summary>
        internal BootStrapper BootStrapper
        {
            get { return bootStrapper; }
        }

        #region IApplication Members

        public IPluginCatalog Plugins
        {
            get { return plugins; }
        }

        public IActionCatalog Actions
        {
            get { return actions; }
        }

        /// <summary>
        /// The bridge itself implements IReporting, so one object serves both interfaces.
        /// </summary>
        public IReporting Reporting
        {
            get { return this; }
        }

        public IGuiAreaCollection GuiAreas
        {
            get; private set;
        }


        #endregion

        #region IReporting Members

        /// <summary>
        /// Opens the preview through the shell controller and wraps the returned controller so
        /// plugins can subscribe to its events.
        /// </summary>
        public IPrintPreviewDialog ShowPrintPreview(PerpetuumSoft.Reporting.DOM.Document reportDocument)
        {
            return new PrintPreviewDialogWrapper(bootStrapper.Shell.Controller.ShowPrintPreview(reportDocument));
        }

        public void Print(PerpetuumSoft.Reporting.DOM.Document reportDocument, System.Drawing.Printing.PrinterSettings printerSettings)
        {
            ReportingUtils.PrintDocument(reportDocument, printerSettings);
        }

        /// <summary>
        /// Returns a new render site on each call, bound to the current data session.
        /// </summary>
        public IRenderSite CreateRenderSite()
        {
            return new ReportRenderSite(DataContext.Session);
        }

        /// <summary>
        /// The plugin's parameterless handler is adapted into an anonymous delegate for
        /// ExecTransactionally, which runs it against the current DataContext session.
        /// </summary>
        public void RunInTransaction(TransactionalActionHandler action)
        {
            Data.Utils.ExecTransactionally(DataContext.Session, delegate {action();});
        }

        /// <summary>
        /// Created on the first read and reused afterward. The other repository properties below
        /// follow the same pattern.
        /// </summary>
        public IInvoiceRepository Invoices
        {
            get
            {
                if (invoices == null)
                    invoices = new InvoiceRepository(this);
                return invoices;
            }
        }

        public ICreditNoteRepository CreditNotes
        {
            get
            {
                if (creditNotes == null)
                    creditNotes = new CreditNoteRepository(this);
                return creditNotes;
            }
        }

        public IQuoteRepository Quotes
        {
            get
            {
                if (quotes == null)
                    quotes = new QuoteRepository(this);
                return quotes;
            }
        }

        public ISalesOrderRepository SalesOrders
        {
            get
            {
                if (salesOrders == null)
                    salesOrders = new SalesOrderRepository(this);
                return salesOrders;
            }
        }

        public IDeliveryNoteRepository DeliveryNotes
        {
            get
            {
                if (deliveryNotes == null)
                    deliveryNotes = new DeliveryNoteRepository(this);
                return deliveryNotes;
            }
        }

        public IReminderRepository Reminders
        {
            get
            {
                if (reminders == null)
                    reminders = new ReminderRepository(this);
                return reminders;
            }
        }

        public IDocumentRepository Documents
        {
            get
            {
                if (documents == null)
                    documents = new DocumentRepository(this);
                return documents;
            }
        }

        #endregion

        #region IApplication Members

        /// <summary>
        /// Only plugins registered before this call are notified, and each one receives the same
        /// reportState callback.
        /// </summary>
        public void OnInitialized(Action<string> reportState)
        {
            foreach(var plugin in plugins.All)
                plugin.OnInitialized(reportState);
        }

        /// <summary>
        /// Registration comes before Initialize, so a plugin that looks itself up in Plugins during
        /// Initialize already finds itself.
        /// </summary>
        public void RegisterPlugin(IPlugin plugin, Action<string> reportState)
        {
            plugins.Register(plugin);
            plugin.Initialize(this, reportState);
        }

        /// <summary>
        /// Field initializers run before the constructor body, so both catalogs exist before
        /// InitializeGuiAreas and before any plugin registers.
        /// </summary>
        private readonly ActionCatalog actions = new ActionCatalog(null);
        private readonly PluginCatalog plugins = new PluginCatalog();

        /// <summary>
        /// A plain list of plugins in registration order. Duplicates are not checked, so a plugin
        /// registered twice is listed twice and notified twice.
        /// </summary>
        private class PluginCatalog : IPluginCatalog
        {
            private readonly List<IPlugin> plugins = new List<IPlugin>();

            #region IPluginCatalog Members

            public IEnumerable<IPlugin> All
            {
                // Returns a read-only view over the live list, so later registrations show up in
                // it.
                get { return plugins.AsReadOnly(); }
            }

            public void Register(IPlugin plugin)
            {
                plugins.Add(plugin);
            }

            #endregion
        }

        #endregion

        /// <summary>
        /// Each call uses a fresh context, so wrapping the same entity twice gives two distinct
        /// wrappers. An entity type without a wrapper class throws NotImplementedException.
        /// </summary>
        public IEntity Wrap(EntityBase entity)
        {
            return CreateEntityWrapperContext().Get<IEntity>(entity);
        }

        /// <summary>
        /// Wrappers are cached per context, so only lookups through the same returned context share
        /// wrapper instances.
        /// </summary>
        public EntityWrapperContext CreateEntityWrapperContext()
        {
            return new EntityWrapperContext();
        }
    }
}
