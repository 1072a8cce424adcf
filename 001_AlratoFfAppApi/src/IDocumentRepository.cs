/*
 * Enumerable document store that can be filtered by voucher lookup criteria.
 */
using System.Collections.Generic;

namespace Alrato.Ff.App.Api
{
    public interface IDocumentRepository : IEnumerable<IDocument>
    {
        IEnumerable<IDocument> Lookup(VoucherLookupCriterias criterias);
    }
}
