/*
 * Lists the company profile's document layouts in a view and tracks the layout the user activates.
 * GetLayouts builds a query result from the profile's layout collections, adding the IDs of each
 * collection whose flag is set in includeTypes. ReloadList asks for seven kinds of layout and runs
 * whenever a company profile is loaded. Activations and double clicks go to subscribers through
 * DocumentLayoutActivate and DocumentLayoutDoubleClick, and Selected keeps the last activated
 * layout.
 */
namespace Alrato.Ff.App.Logic.Shared
{
    using DataObjects.NET;
    using DataObjects.NET.Remoting.Client.ActionModels;
    using DataObjects.NET.Remoting.Client.ListModels;
    using static DataObjects.NET.Session;

    using Core.Entities;
    using Alrato.Data.Entities;
    using Alrato.Data;
    using Alrato.Ff.Localization;

    /// <summary>
    /// Controls the list of document layouts of the company profile.
    /// </summary>
    public class LayoutListController : ControlControllerBase
    {
        public LayoutListController(ILayoutListView view)
            : base(view)
        {
        }

        public ILayoutListView View
        {
            get
            {
                return (ILayoutListView)base.View;
            }
        }

        protected override void OnLoadCompanyProfile(CompanyProfile companyProfile)
        {
            base.OnLoadCompanyProfile(companyProfile);
            // Reloads after the base handler, because ReloadList reads Context.CompanyProfile
            // rather than the parameter.
            ReloadList();
        }

        public void ReloadList()
        {
            // Combines all seven flags that GetLayouts tests, so every layout collection of the
            // profile is listed.
            View.LoadList(GetLayouts(Context.CompanyProfile, DocumentLayoutTypes.InvoiceLayouts 
                | DocumentLayoutTypes.CreditNoteLayouts | DocumentLayoutTypes.QuoteLayouts 
                | DocumentLayoutTypes.SalesOrderLayouts | DocumentLayoutTypes.DeliveryNoteLayouts
                | DocumentLayoutTypes.ReminderLayouts         
                | DocumentLayoutTypes.DocumentLayouts
                ));
        }

        /// <summary>
        /// Get all available document layouts
        /// </summary>
        public static QueryResult GetLayouts(CompanyProfile companyProfile, DocumentLayoutTypes includeTypes)
        {
            // The result is created by the profile's own session before any IDs are added.
            QueryResult documentLayouts = companyProfile.Session.CreateQueryResult();

            // Each flag is tested on its own with a bitwise AND, so any combination works. For
            // example, InvoiceLayouts | QuoteLayouts adds the invoice IDs and then the quote IDs,
            // and 0 returns an empty result.
            if ((includeTypes & DocumentLayoutTypes.DocumentLayouts) != 0)
                documentLayouts.AddRange(
                    companyProfile.DocumentLayouts.GetIDs());
            if ((includeTypes & DocumentLayoutTypes.InvoiceLayouts) != 0)
                documentLayouts.AddRange(
                    companyProfile.InvoiceLayouts.GetIDs());
            if ((includeTypes & DocumentLayoutTypes.CreditNoteLayouts) != 0)
                documentLayouts.AddRange(
                    companyProfile.CreditNoteLayouts.GetIDs());
            if ((includeTypes & DocumentLayoutTypes.QuoteLayouts) != 0)
                documentLayouts.AddRange(
                    companyProfile.QuoteLayouts.GetIDs());
            if ((includeTypes & DocumentLayoutTypes.SalesOrderLayouts) != 0)
                documentLayouts.AddRange(
                    companyProfile.SalesOrderLayouts.GetIDs());
            if ((includeTypes & DocumentLayoutTypes.DeliveryNoteLayouts) != 0)
                documentLayouts.AddRange(
                    companyProfile.DeliveryNoteLayouts.GetIDs());
            if ((includeTypes & DocumentLayoutTypes.ReminderLayouts) != 0)
                documentLayouts.AddRange(
                    companyProfile.ReminderLayouts.GetIDs());

            // The IDs appear in the order the flags are tested, with general document layouts
            // first.
            return documentLayouts;
        }

        #region Event handling

        public void OnDoubleClick(DocumentLayout documentLayout)
        {
            // Raised only when a handler is attached.
            if (DocumentLayoutDoubleClick != null)
                DocumentLayoutDoubleClick(documentLayout);
        }

        /// <summary>
        /// Event for double clicking on an item
        /// </summary>
        public event SelectDocumentLayoutHandler DocumentLayoutDoubleClick;

        /// <summary>
        /// Event for single clicking on an item
        /// </summary>
        public event SelectDocumentLayoutHandler DocumentLayoutActivate;

        /// <summary>
        /// Public to read, but set only through OnActivate.
        /// </summary>
        public DocumentLayout Selected { get; private set; }

        public void OnActivate(DocumentLayout documentLayout)
        {
            // Stored before DocumentLayoutActivate fires, so handlers can already read the new
            // Selected value.
            Selected = documentLayout;
            if (DocumentLayoutActivate != null)
                DocumentLayoutActivate(documentLayout);
        }

        #endregion

        #region SelectDocumentLayoutHandler
        /// <summary>
        /// Receives the layout that was clicked or activated.
        /// </summary>
        public delegate void SelectDocumentLayoutHandler(DocumentLayout documentLayout);
        #endregion
    }
}
