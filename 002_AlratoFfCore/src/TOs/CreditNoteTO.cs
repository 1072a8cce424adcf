/*
 * Builds a CreditNoteInfo: the base mapper fills shared fields, negative stored totals are made
 * positive, and a related invoice's number is attached.
 */
using System;
using Alrato.Ff.Core.Entities;
using Alrato.Common.CommonService;
using System.Runtime.CompilerServices;

namespace Alrato.Ff.Core.TOs {
	public class CreditNoteTO : SalesDocumentTO {

		[MethodImpl( MethodImplOptions.NoInlining )]
		public static CreditNoteInfo MapToDTO( CreditNote creditNote ) {
			CreditNoteInfo info = new CreditNoteInfo();

			SalesDocumentInfo baseInfo = info;
			FillSalesDocumentDTO( creditNote, ref baseInfo );

			if ( baseInfo.Amount < 0 ) { // credits have their amounts negated
				baseInfo.Amount = Math.Abs( baseInfo.Amount );
				baseInfo.NetAmount = Math.Abs( baseInfo.NetAmount );
				baseInfo.VatAmount = Math.Abs( baseInfo.VatAmount );
				baseInfo.NetBeforeDiscount = Math.Abs( baseInfo.NetBeforeDiscount );

				// line amounts too
				foreach ( SalesLineInfo salesLine in baseInfo.Lines ) {
					// Lines are negated rather than made absolute, so every line's sign flips: a
					// line of -10 becomes 10 and a line of 5 becomes -5.
					salesLine.Amount = -salesLine.Amount;
					salesLine.VatAmount = -salesLine.VatAmount;
					salesLine.NetAmount = -salesLine.NetAmount;
					salesLine.NetBeforeDiscount = -salesLine.NetBeforeDiscount;
				}
			}

			// When several invoices are related, the last one enumerated sets the number.
			foreach ( Voucher v in creditNote.GetAllRelatedDocuments() ) {
				if ( v is Invoice ) {
					info.CreditedInvoiceNumber = v.Number.ToString();
				}
			}

			return info;
		}
	}
}
