/*
 * Binds the generic document repository base to invoices and the core Invoice entity, passing the
 * bridge through unchanged.
 */
using Alrato.Ff.App.Api;
using Alrato.Ff.Core.Entities;
using DataObjects.NET;

namespace Alrato.Ff.App.Logic.PluginModel
{
    public class InvoiceRepository : DocumentRepository<IInvoice, Core.Entities.Invoice>, IInvoiceRepository
    {
        public InvoiceRepository(PluginBridge bridge) : base(bridge) {}
    }
}
