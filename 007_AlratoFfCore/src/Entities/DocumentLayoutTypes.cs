/*
 * Flags that select layout kinds: NonAbstract combines the six concrete kinds (2+4+8+16+32+64 =
 * 126), and All adds DocumentLayouts to make 127.
 */
using System;

namespace Alrato.Ff.Core.Entities
{
	[Flags]
	public enum DocumentLayoutTypes
	{
		None = 0,

		DocumentLayouts = 1,

		InvoiceLayouts = 2,

		CreditNoteLayouts = 4,

		QuoteLayouts = 8,

		SalesOrderLayouts = 16,

		DeliveryNoteLayouts = 32,

		ReminderLayouts = 64,

		NonAbstract = InvoiceLayouts | CreditNoteLayouts | QuoteLayouts | SalesOrderLayouts
			| DeliveryNoteLayouts | ReminderLayouts,

		All = NonAbstract | DocumentLayouts
	}
}
