/*
 * Adds invoice fields to the sales document wrapper. None of them has a setter, so plugins can
 * only read them through this type.
 */
using System;
using Alrato.Ff.App.Api;

namespace Alrato.Ff.App.Logic.PluginModel
{
    public class InvoiceWrapper : SalesDocumentWrapper, IInvoice
    {
        public InvoiceWrapper(EntityWrapperContext context, Core.Entities.EntityBase source)
            : base(context, source)
        {}

        protected new Core.Entities.Invoice Source
        {
            get { return (Core.Entities.Invoice) base.Source; }
        }

        #region IInvoice Members

        public DateTime DateDue
        {
            get { return Source.DateDue; }
        }

        public DateTime? DeliveryDate
        {
            get { return Source.DeliveryDate; }
        }

        /// <summary>
        /// Returns null when the invoice has no delivery address; otherwise returns the context's
        /// cached address wrapper.
        /// </summary>
        public IAddress DeliveryAddress
        {
            get { return Context.Get<IAddress>(Source.DeliveryAddress); }
        }

        #endregion
    }
}
