/*
 * Extends a turnover entry into a full document. It adds line items (also as a sorted list), net
 * and gross totals before and after discount, a VAT total, a price list, messages, comments, an
 * address, and a number series that may not be null. Documents link to other documents through
 * Sources and RelatedDocuments, and GetAllRelatedDocuments, HasRelatedDocuments and Copy work over
 * those links. CustomerReference is limited to 70 characters.
 */
using System;
using System.Collections.Generic;
using Alrato.Data.Entities;
using Alrato.Ff.Core;
using DataObjects.NET.Attributes;

namespace Alrato.Ff.Core.Entities
{
	public interface ITurnoverDocument : ITurnoverEntry
	{
		Decimal NetTotalBeforeDiscount { get; }

		Decimal NetTotal { get; }

		Decimal VatTotal { get; }

		Decimal GrossTotalBeforeDiscount { get; }

		Decimal GrossTotal { get; }

		Decimal Discount { get; }

		[NotPersistent]
		PriceList PriceList { get; }

		DataObjectCollection<Item> Items { get; }

		[NotPersistent]
		IList<Item> SortedItems { get; }

		DataObjectCollection<Document> Sources { get; }

		DataObjectCollection<Document> RelatedDocuments { get; }

		String Message1 { get; }

		String Message2 { get; }

		String Comments { get; }

		[NotPersistent]
		Boolean IsLocked { get; }

		[Length(70)]
		String CustomerReference { get; }

		Address Address { get; }

		[Nullable(false)]
		NumberSeries NumberSeries { get; }

		[NotPersistent]
		Boolean AllowDelete { get; }

		// Methods

		void SetStatus(DocumentStatus status);

		List<Document> GetAllRelatedDocuments();

		Boolean HasRelatedDocuments();

		Document Copy(NumberSeries numberSeries, Boolean keepRelation);

		string GetVoucherName(NounOptions options);
	}
}
