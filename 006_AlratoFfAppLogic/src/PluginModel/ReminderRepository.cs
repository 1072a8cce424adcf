/*
 * Binds the generic document repository base to reminders and the core Reminder entity, with no
 * members of its own.
 */
using Alrato.Ff.App.Api;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.PluginModel
{
    public class ReminderRepository : DocumentRepository<IReminder, Core.Entities.Reminder>, IReminderRepository
    {
        public ReminderRepository(PluginBridge bridge) : base(bridge) {}
    }
}
