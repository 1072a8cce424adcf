/*
 * Binds a document to the messages view, and at construction registers every document function
 * from the report context as a template function.
 */
using System.Collections;
using DataObjects.NET;
using Alrato.Ff.App.Logic.Journal;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Reporting;

namespace Alrato.Ff.App.Logic.Documents
{
    using System.Collections.Generic;

    public class DocumentMessagesController : ControlControllerBase
    {
        public DocumentMessagesController(IDocumentMessagesView view) : base(view)
        {
            // Register document functions.
            IList<string> fs = DocumentReportContext.GetDocumentFunctions();
            foreach (string name in fs)
            {
                // Each function is registered with its name passed twice, once for each argument.
                view.RegisterTemplateFunction(name, name);
            }
        }

        public new IDocumentMessagesView View
        {
            get { return (IDocumentMessagesView) base.View; }
        }

        public void LoadDocument(Document document)
        {
            // Binding happens only here, so the view shows nothing until a document is passed in.
            View.SetDataBinding(document);
        }
    }
}
