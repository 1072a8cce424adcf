/*
 * Wraps a core credit note for the plugin API. It adds nothing to the inherited sales document
 * members except a Source property typed as CreditNote.
 */
using Alrato.Ff.App.Api;

namespace Alrato.Ff.App.Logic.PluginModel
{
    public class CreditNoteWrapper : SalesDocumentWrapper, ICreditNote
    {
        public CreditNoteWrapper(EntityWrapperContext context, Core.Entities.EntityBase source)
            : base(context, source)
        {}

        protected new Core.Entities.CreditNote Source
        {
            get { return (Core.Entities.CreditNote) base.Source; }
        }
    }
}
