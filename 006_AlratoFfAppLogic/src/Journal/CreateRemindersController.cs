/*
 * Backs the reminder dialog. Prepare stores the entries and fills in the date and terms, and OnOk
 * creates reminders through AccountService and closes the form. CreatedReminders then holds the
 * result; a cancelled dialog leaves it as the initial empty list.
 */
using System;
using System.Collections.Generic;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Services;

namespace Alrato.Ff.App.Logic.Journal
{
	public class CreateRemindersController : ControlControllerBase
	{
		public CreateRemindersController(ICreateRemindersView view) : base(view)
		{
		}

		public new ICreateRemindersView View
		{
			get { return (ICreateRemindersView)base.View; }
		}

		private IEnumerable<IAccountEntry> accountEntries;
		private List<Reminder> createdReminders = new List<Reminder>(0);

		public void OnOk()
		{
			AccountService accountService = Session.GetService<AccountService>();
			// This replaces the empty list. Accessing CompanyProfile requires Prepare to have run
			// first.
			createdReminders = accountService.CreateReminders(accountEntries, View.Date, View.Terms);
			CloseForm();
		}

		public List<Reminder> CreatedReminders
		{
			get { return createdReminders; }
		}

		public void OnCancel()
		{
			CloseForm();
		}

		public void Prepare(IEnumerable<IAccountEntry> items)
		{
			accountEntries = items;
			View.Date = DateTime.Today;
			View.LoadTerms(Context.CompanyProfile.ReminderTerms, Context.CompanyProfile.DefaultReminderTerms);
		}
	}
}
