/*
 * Minimal controller that exposes its view as the documents view type.
 */
using DataObjects.NET;
using Alrato.Ff.App.Api;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.Documents
{
    public class DocumentsController : ControlControllerBase
    {
        public DocumentsController(IDocumentsView view) : base(view)
        {
        }

        public new IDocumentsView View
        {
            get { return (IDocumentsView) base.View; }
        }
    }
}
