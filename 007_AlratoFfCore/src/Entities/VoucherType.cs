/*
 * Voucher kinds numbered from 1, so the enum default of zero matches none of them.
 */
namespace Alrato.Ff.Core.Entities
{
	public enum VoucherType
	{
		Invoice = 1,

		CreditNote = 2,

		SalesOrder = 3,

		Quote = 4,

		DeliveryNote = 5,

		Reminder = 6,

		Correction = 7,

		Payment = 8
	}
}
