/*
 * Reminder terms list contract: load a collection, select one ReminderTerms entity, and switch
 * deletion on or off with a bool.
 */
using Alrato.Data.Entities;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.Shared
{
	public interface IReminderTermsListView : IControlView
	{
		void LoadList(DataObjectCollection<ReminderTerms> collection);
		void SelectReminderTerms(ReminderTerms reminderTerms);
		void SetAllowDelete(bool allowDelete);
	}
}
