/*
 * Flags passed to GetVoucherName to choose the form of a voucher name.
 */
using System;

namespace Alrato.Ff.Core.Entities
{
	[Flags]
	public enum NounOptions
	{
		Single = 0,

		Plural = 1,

		InSentence = 2,

		BeginSentence = 3,

		Specific = 4,

		Unspecific = 5
	}
}
