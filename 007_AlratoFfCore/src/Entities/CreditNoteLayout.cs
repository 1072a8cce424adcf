/*
 * Abstract credit-note layout; adds nothing to the sales layout it extends.
 */
using DataObjects.NET;

namespace Alrato.Ff.Core.Entities
{
	public abstract class CreditNoteLayout: SalesDocumentLayout
	{
	}
}
