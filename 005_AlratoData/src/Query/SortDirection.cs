/*
 * Order of a sort: Ascending or Descending, with no unsorted value.
 */
namespace Alrato.Data.Query
{
    public enum SortDirection
    {
        Ascending,
        Descending
    }
}
