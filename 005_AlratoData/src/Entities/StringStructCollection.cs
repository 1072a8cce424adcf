using System;
using DataObjects.NET;

namespace Alrato.Data.Entities
{
	/// <summary>
	/// String structure collection.
	/// </summary>
	public class StringStructCollection : GenericValueTypeCollection<StringStruct>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="StringStructCollection"/> class.
		/// </summary>
		/// <param name="collection">The collection.</param>
		public StringStructCollection(ValueTypeCollection collection)
			: base(collection)
		{
		}
	}
}
