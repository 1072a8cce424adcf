/*
 * Configures the sales-document controller chain for credit notes. The constructor switches the
 * view to credit-note layouts, and the overrides supply the entity type, new-object caption,
 * number-series usage and application context that the base controllers use when creating or
 * copying documents and when registering plugin actions.
 */
using System;

using Alrato.Ff.App.Api;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.Core;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Exceptions;
using Alrato.Ff.Localization;
using Alrato.Ff.App.Logic.Properties;

namespace Alrato.Ff.App.Logic.Documents
{
    public class CreditNoteController : SalesDocumentController
    {        
        public CreditNoteController(ICreditNoteView view)
            : base(view)
        {
        	view.SetDocumentLayoutType(DocumentLayoutTypes.CreditNoteLayouts);
        }

        public override Type ObjectType
        {
            get { return typeof(CreditNote); }
        }

        public override string NewObjectCaption
        {
            get { return Resources.NewCreditNoteText; }
        }

        public override NumberSeriesType NumberSeriesUsage
        {
            get { return NumberSeriesType.CreditNote; }
        }

        protected override ApplicationContext CurrentApplicationContext
        {
            get { return ApplicationContext.CreditNote; }
        }
    }
}
