/*
 * Abstract layout type for sales orders, adding nothing to SalesDocumentLayout.
 */
namespace Alrato.Ff.Core.Entities
{
    public abstract class SalesOrderLayout : SalesDocumentLayout
    {
    }
}
