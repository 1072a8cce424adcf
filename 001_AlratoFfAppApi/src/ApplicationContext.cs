/*
 * Flags listing the application contexts; each single context uses one bit, and the grouped values
 * are unions of them.
 */
using System;

namespace Alrato.Ff.App.Api
{
    [Flags]
    public enum ApplicationContext
    {
        None = 0,

        Invoice = 1 << 0,
        CreditNote = 1 << 1,
        Quote = 1 << 2,
        SalesOrder = 1 << 3,
        DeliveryNote = 1 << 4,
        Reminder = 1 << 5,
        DocumentsJournal = 1 << 6,
        AccountEntries = 1 << 7,
        TurnoverJournal = 1 << 8,
        Products = 1 << 9,
        Customers = 1 << 10,

        /// <summary>
        /// SalesDocuments is 1|2|4|8 = 15; ItemsDocuments is 31, Documents 63, Journals 448, and
        /// All 2047.
        /// </summary>
        SalesDocuments = Invoice | CreditNote | Quote | SalesOrder,
        ItemsDocuments = SalesDocuments | DeliveryNote,
        Documents = ItemsDocuments | Reminder,
        Journals = DocumentsJournal | AccountEntries | TurnoverJournal,
        All = Documents | Journals | Products | Customers
    }
}
