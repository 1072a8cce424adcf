/*
 * Contract for creating reminders, with a date and the selected reminder terms, loaded from a
 * collection along with a default.
 */
namespace Alrato.Ff.App.Logic.Journal
{
	using System;

	using Alrato.Data.Entities;
	using Alrato.Ff.Core.Entities;

	public interface ICreateRemindersView : IControlView
	{
		CreateRemindersController Controller { get; }
		DateTime Date { get; set; }
		ReminderTerms Terms { get; set; }
		void LoadTerms(DataObjectCollection<ReminderTerms> reminderTerms, ReminderTerms defaultReminderTerms);
	}
}
