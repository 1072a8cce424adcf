/*
 * Points the reminder item grid at the items of one reminder, re-querying only when a different
 * reminder is passed.
 */
using DataObjects.NET;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.Documents
{
    public class ReminderItemsController : ControlControllerBase
    {
        private Reminder current;

        public ReminderItemsController(IReminderItemsView view) : base(view)
        {
        }

        public new IReminderItemsView View
        {
            get { return (IReminderItemsView) base.View; }
        }

        public void LoadReminder(Reminder reminder)
        {
            Reminder oldReminder = current;
            // Same reminder, including null to null, does nothing. Null otherwise queries ID 0.
            if (oldReminder == reminder)
                return;

            current = reminder;

            View.SetSelectCommand("Select ReminderItem Where {{\"Reminder\"}} = " +
                                  (reminder == null ? 0 : reminder.ID) + " {0}");
        }
    }
}
