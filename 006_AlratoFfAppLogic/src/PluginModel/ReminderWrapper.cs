/*
 * Presents a reminder entity to plugins as IReminder, reusing the document wrapper's behaviour
 * unchanged.
 */
using Alrato.Ff.App.Api;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.PluginModel
{
    public class ReminderWrapper : DocumentWrapper, IReminder
    {
        public ReminderWrapper(EntityWrapperContext context, EntityBase source) : base(context, source)
        {
        }
    }
}
