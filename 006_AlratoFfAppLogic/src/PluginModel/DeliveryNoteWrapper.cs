/*
 * Wraps a core delivery note for plugins, using only the members inherited from
 * ItemsDocumentWrapper.
 */
using Alrato.Ff.App.Api;

namespace Alrato.Ff.App.Logic.PluginModel
{
    public class DeliveryNoteWrapper : ItemsDocumentWrapper, IDeliveryNote
    {
        public DeliveryNoteWrapper(EntityWrapperContext context, Core.Entities.EntityBase source)
            : base(context, source)
        {}
    }
}
