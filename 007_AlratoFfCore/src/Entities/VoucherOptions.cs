/*
 * Option flags for vouchers; the only flag besides None asks for VAT rounding on each sales item.
 */
using System;

namespace Alrato.Ff.Core.Entities
{
	[Flags]
	public enum VoucherOptions
	{
		None = 0x00,

		RoundVatOnEachSalesItem = 0x01
	}
}
