/*
 * Payment step view that lists invoice account entries, shows a correction amount and lets the
 * correction-entry choice be read and set.
 */
namespace Alrato.Ff.App.Logic.Journal
{
	using System.Collections.Generic;

	using Alrato.Ff.Core.Services;

	public interface IRegisterPaymentAssignDifferenceView : IControlView
	{
		RegisterPaymentAssignDifferenceController Controller { get; }
		bool CreateCorrectionEntry { get; set; }
		void LoadInvoices(List<DiscountSpecifiedAccountEntry> invoiceEntries);
		void SetCorrectionAmount(decimal correctionAmount);
	}
}
