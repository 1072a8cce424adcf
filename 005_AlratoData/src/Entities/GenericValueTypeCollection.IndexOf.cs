namespace Alrato.Data.Entities
{
	public partial class GenericValueTypeCollection<T>
	{
		/// <summary>
		/// Determines the index of a specific item; values are compared with Equals and the first
		/// match is returned, or -1 when there is none.
		/// </summary>
		public int IndexOf(T item)
		{
			for (int i = 0; i < source.Count; i++)
				if (Equals(source[i].Value, item))
					return i;
			return -1;
		}
	}
}
