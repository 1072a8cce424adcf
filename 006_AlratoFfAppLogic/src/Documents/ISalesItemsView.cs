/*
 * Item grid for sales documents, adding VAT group loading for a VAT zone and date, a VAT mode and
 * currency formats.
 */
namespace Alrato.Ff.App.Logic.Documents
{
	using System;
	using System.Collections.Generic;

	using Alrato.Ff.Core.Entities;
	using Alrato.Ff.App.Logic.Products;

	public interface ISalesItemsView : IItemsView
	{
		void LoadVatGroups(IEnumerable<VatGroup> vatGroups, VatZone vatZone, DateTime date);
		void SetVatMode(VatMode mode);
		void SetCurrencyFormat(string formatString, string editMask, string editMaskDetailed);
	}
}
