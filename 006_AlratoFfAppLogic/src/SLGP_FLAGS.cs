/*
 * Bit flags whose values are powers of two, so they combine with OR; for example, 1 | 4 gives 5.
 */
namespace Alrato.Ff.App.Logic
{
	using System;

	[Flags]
	public enum SLGP_FLAGS : int
	{
		SLGP_SHORTPATH = 1,
		SLGP_UNCPRIORITY = 2,
		SLGP_RAWPATH = 4,
	}
}
