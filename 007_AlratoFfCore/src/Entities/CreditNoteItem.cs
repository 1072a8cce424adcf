/*
 * Abstract credit-note line; adds nothing to the sales line it extends.
 */
using DataObjects.NET;

namespace Alrato.Ff.Core.Entities
{
	public abstract class CreditNoteItem : SalesItem
	{
	}
}
