/*
 * Payment registration view with a customer chooser, account entries, an amount, a date and
 * currency formatting.
 */
namespace Alrato.Ff.App.Logic.Journal
{
	using System;

	using Alrato.Ff.App.Logic.Shared;

	public interface IRegisterPaymentView : IControlView
	{		
		CustomerChooserController CustomerChooser { get; }		
		AccountEntriesController AccountEntries { get; }
		decimal Amount { get; set; }
		DateTime Date { get; set; }
		void SetCurrencyFormat(string formatString, string editMask);
	}
}
