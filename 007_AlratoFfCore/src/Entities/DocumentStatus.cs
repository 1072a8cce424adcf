/*
 * Document states: Cancelled is -1, Draft 0 (the enum default), Sent 1.
 */
namespace Alrato.Ff.Core.Entities
{
	public enum DocumentStatus
	{
		Cancelled = -1,

		Draft = 0,

		Sent = 1
	}
}
