/*
 * Rounding choices; None is zero and is therefore the enum default.
 */
using System;

namespace Alrato.Ff.Core.Entities
{
	public enum RoundingMode
	{
		None = 0,

		Half = 1,

		Full = 2,

		FloorHalf = 3,

		FloorFull = 4,

		CeilingHalf = 5,

		CeilingFull = 6
	}
}
