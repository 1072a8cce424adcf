/*
 * Typed collection of SortedColumn values, built by wrapping an existing ValueTypeCollection.
 */
using DataObjects.NET;
using DataObjects.NET.Attributes;

namespace Alrato.Data.Entities
{
	public class SortedColumnCollection : GenericValueTypeCollection<Alrato.Data.Query.SortedColumn>
	{
		public SortedColumnCollection(ValueTypeCollection collection)
			: base(collection)
		{ }
	}
}
