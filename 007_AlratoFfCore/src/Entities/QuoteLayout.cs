/*
 * Abstract layout type for quotes, adding nothing to SalesDocumentLayout.
 */
namespace Alrato.Ff.Core.Entities
{
    public abstract class QuoteLayout : SalesDocumentLayout
    {
    }
}
