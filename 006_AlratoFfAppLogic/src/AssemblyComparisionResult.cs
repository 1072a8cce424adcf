/*
 * Bit flags for comparing two versions, overall and per major, minor, build and revision part; no
 * member has the value zero.
 */
using System;
using System.Runtime.CompilerServices;
using Alrato.Common;

namespace Alrato.Ff.App.Logic {
	[Flags]
	public enum AssemblyComparisionResult {
		Same = 0x0002,
		Lower = 0x0004,
		Higher = 0x0008,
		HigherMajor = 0x0010,
		LowerMajor = 0x0020,
		HigherMinor = 0x0040,
		LowerMinor = 0x0080,
		HigherBuild = 0x0100,
		LowerBuild = 0x0200,
		HigherRevision = 0x0400,
		LowerRevision = 0x0800,
	}
}
