/*
 * Abstract sales layout; adds nothing to the items layout it extends.
 */
using DataObjects.NET;

namespace Alrato.Ff.Core.Entities
{
	public abstract class SalesDocumentLayout : ItemsDocumentLayout
	{
	}
}
