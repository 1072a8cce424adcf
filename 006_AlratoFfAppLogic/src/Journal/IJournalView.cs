/*
 * Common journal list contract: a query string, a columns mode and an optional date range, plus
 * reading and setting the selected vouchers.
 */
namespace Alrato.Ff.App.Logic.Journal
{
	using System;
	using System.Collections.Generic;

	using Alrato.Ff.App.Logic.Documents;
	using Alrato.Ff.Core.Entities;

	public interface IJournalView : IControlView
	{
		void SetQueryString(string query);
		void SetColumnsMode(JournalController.ColumnsMode mode);

		event EventHandler SelectedItemsChanged;
		List<Voucher> SelectedItems { get; }
		List<Voucher> AllItems { get; }
		
		DateTime? From { get;  set; }
		DateTime? To { get; set; }

		void SelectItems(IList<Voucher> items);
	}
}
