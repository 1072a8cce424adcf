/*
 * Adds a read-only delivery date and delivery address to the sales document wrapper for quotes.
 * The address is null when the quote has none; otherwise it is a wrapper from this wrapper's
 * context.
 */
using System;
using Alrato.Ff.App.Api;

namespace Alrato.Ff.App.Logic.PluginModel
{
    public class QuoteWrapper : SalesDocumentWrapper, IQuote
    {
        public QuoteWrapper(EntityWrapperContext context, Core.Entities.EntityBase source)
            : base(context, source)
        {}

        protected new Core.Entities.Quote Source
        {
            get { return (Core.Entities.Quote) base.Source; }
        }

        #region IQuote Members

        public DateTime? DeliveryDate
        {
            get { return Source.DeliveryDate; }
        }

        public IAddress DeliveryAddress
        {
            get { return Context.Get<IAddress>(Source.DeliveryAddress); }
        }

        #endregion
    }
}
