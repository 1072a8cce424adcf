/*
 * Abstract layout type for invoices, adding nothing to SalesDocumentLayout.
 */
namespace Alrato.Ff.Core.Entities
{
    public abstract class InvoiceLayout : SalesDocumentLayout
    {
    }
}
