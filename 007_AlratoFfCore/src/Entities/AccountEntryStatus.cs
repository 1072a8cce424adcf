/*
 * Lifecycle states of an account entry, with Cancelled stored as -1.
 */
namespace Alrato.Ff.Core.Entities
{
	public enum AccountEntryStatus
	{
		Cancelled = -1,

		Draft = 0,

		Open = 1,

		Closed = 2
	}
}
