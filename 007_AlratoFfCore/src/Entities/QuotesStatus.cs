/*
 * States of a quote; Won and Lost follow Open, and Cancelled is -1.
 */
namespace Alrato.Ff.Core.Entities
{
	public enum QuotesStatus
	{
		Cancelled = -1,

		Draft = 0,

		Open = 1,

		Won = 2,

		Lost = 3
	}
}
