/*
 * Presents a sales order to plugins as ISalesOrder, adding a read-only delivery date and delivery
 * address on top of the sales document wrapper.
 */
using System;
using Alrato.Ff.App.Api;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.PluginModel
{
    public class SalesOrderWrapper : SalesDocumentWrapper, ISalesOrder
    {
        public SalesOrderWrapper(EntityWrapperContext context, EntityBase source) : base(context, source)
        {
        }

        protected SalesOrder Source { get { return (SalesOrder) base.Source; } }

        public DateTime? DeliveryDate
        {
            get { return Source.DeliveryDate; }
        }

        public IAddress DeliveryAddress
        {
            // The address is obtained from the shared context as IAddress rather than as a
            // concrete wrapper type.
            get { return Context.Get<IAddress>(Source.DeliveryAddress); }
        }
    }
}
