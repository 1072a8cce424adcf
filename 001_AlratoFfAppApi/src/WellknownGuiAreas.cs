/*
 * Area name strings of the kind taken by the string indexer of IGuiAreaCollection; top-level names
 * are plain words, and the nested names, grouped in inner classes by parent area, are dotted paths
 * that start with the parent's name.
 */
namespace Alrato.Ff.App.Api
{
    public static class WellknownGuiAreas
    {
        public static string Documents = "Documents";
        public static string Journals = "Journals";
        public static string Customers = "Customers";
        public static string Products = "Products";
        public static string Statistics = "Statistics";
        public static string Settings = "Settings";

        /// <summary>
        /// Sub-areas of Documents; each name is the parent name, a dot, then the sub-area, for
        /// example Documents.Invoice.
        /// </summary>
        public static class DocumentsAreas
        {
            public static string Invoice = "Documents.Invoice";
            public static string CreditNote = "Documents.CreditNote";
            public static string Quote = "Documents.Quote";
            public static string SalesOrder = "Documents.SalesOrder";
            public static string DeliveryNote = "Documents.DeliveryNote";
            public static string Reminder = "Documents.Reminder";
        }

        /// <summary>
        /// Journal sub-areas; the Journals prefix keeps Journals.Documents distinct from the
        /// top-level Documents.
        /// </summary>
        public static class JournalsAreas
        {
            public static string Turnover = "Journals.Turnover";
            public static string Account = "Journals.Account";
            public static string Documents = "Journals.Documents";
        }

        /// <summary>
        /// Settings sub-areas, following the same parent-dot-child pattern.
        /// </summary>
        public static class SettingsAreas
        {
            public static string CompanyInfo = "Settings.CompanyInfo";
            public static string DocumentLayout = "Settings.DocumentLayout";
            public static string DocumentOptions = "Settings.DocumentOptions";
            public static string NumberSeries = "Settings.NumberSeries";
            public static string Vat = "Settings.Vat";
            public static string Prices = "Settings.Prices";
            public static string General = "Settings.General";
        }
    }
}
