/*
 * Reminder view contracts for the items view and the reminder document view, each taking a
 * currency format string and an edit mask.
 */
namespace Alrato.Ff.App.Logic.Documents
{
	using Alrato.Ff.Core.Entities;

	public interface IReminderItemsView : IControlView
	{
		void SetSelectCommand(string command);
		void SetCurrencyFormat(string formatString, string editMask);
	}

	public interface IReminderView : IDocumentView
	{
		ReminderController Controller { get; }
		ReminderItemsController Items { get; }
		void SetCurrencyFormat(string formatString, string editMask);
	}
}
