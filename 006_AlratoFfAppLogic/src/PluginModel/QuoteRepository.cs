/*
 * Binds the generic document repository base to quotes and the core Quote entity.
 */
using Alrato.Ff.App.Api;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.PluginModel
{
    public class QuoteRepository : DocumentRepository<IQuote, Core.Entities.Quote>, IQuoteRepository
    {
        public QuoteRepository(PluginBridge bridge) : base(bridge) {}
    }
}
