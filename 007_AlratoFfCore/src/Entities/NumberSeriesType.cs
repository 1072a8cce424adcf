/*
 * Flags with one bit per kind of number series, so several kinds can be combined, for example
 * Invoice | CreditNote = 0x03.
 */
using System;

namespace Alrato.Ff.Core.Entities
{
	[Flags]
	public enum NumberSeriesType
	{
		None = 0x00,

		Invoice = 0x01,

		CreditNote = 0x02,

		SalesOrder = 0x04,

		Quote = 0x08,

		DeliveryNote = 0x10,

		Customer = 0x20,

		Reminder = 0x40,

		Payment = 0x80,

		Correction = 0x100,

		CashDiscount = 0x200
	}
}
