/*
 * Builds an InvoiceInfo by filling shared sales-document fields through the base mapper, then
 * adding due date, delivery date and a delivery address that stays null when the invoice has none.
 */
using Alrato.Ff.Core.Entities;
using Alrato.Common.CommonService;
using System.Runtime.CompilerServices;

namespace Alrato.Ff.Core.TOs {
	public class InvoiceTO : SalesDocumentTO {

		[MethodImpl( MethodImplOptions.NoInlining )]
		public static InvoiceInfo MapToDTO( Invoice invoice ) {
			InvoiceInfo info = new InvoiceInfo();

			SalesDocumentInfo baseInfo = info;
			FillSalesDocumentDTO( invoice, ref baseInfo );
			info.DueDate = invoice.DateDue;
			info.DeliveryAddress = AddressTO.MapToDTO( invoice.DeliveryAddress );
			info.DeliveryDate = invoice.DeliveryDate;

			return info;
		}
	}
}
