/*
 * Binds the generic document repository base to delivery notes, passing the bridge through with no
 * members of its own.
 */
using Alrato.Ff.App.Api;

namespace Alrato.Ff.App.Logic.PluginModel
{
    public class DeliveryNoteRepository : DocumentRepository<IDeliveryNote, Core.Entities.DeliveryNote>, IDeliveryNoteRepository
    {
        public DeliveryNoteRepository(PluginBridge bridge) : base(bridge) {}
    }
}
