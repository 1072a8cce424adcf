/*
 * Presents a sales item entity to plugins as ISalesItem. Prices, discount and totals pass straight
 * through to the entity, and VAT group and VAT code references are turned into wrappers by the
 * shared context.
 */
using Alrato.Ff.App.Api;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.PluginModel
{
    public class SalesItemWrapper : ItemWrapper, ISalesItem
    {
        public SalesItemWrapper(EntityWrapperContext context, EntityBase source) : base(context, source)
        {
        }

        /// <summary>
        /// Narrows the base source to SalesItem; the cast throws if the wrapper was built around
        /// another entity type.
        /// </summary>
        protected SalesItem Source { get { return (SalesItem) base.Source; } }

        public IVatGroup VatGroup
        {
            // Reads go through the shared context, which yields a VatGroupWrapper for the entity;
            // writes map the plugin object back to its VatGroup entity through Resolve.
            get { return Context.Get<VatGroupWrapper>(Source.VatGroup); }
            set { Source.VatGroup = Context.Resolve<VatGroup>(value); }
        }

        public IVatCode VatCode
        {
            get { return Context.Get<VatCodeWrapper>(Source.VatCode); }
        }

        public decimal Discount
        {
            get { return Source.Discount; }
            set { Source.Discount = value; }
        }

        public decimal UnitPriceNet
        {
            get { return Source.UnitPriceNet; }
            set { Source.UnitPriceNet = value; }
        }

        public decimal UnitPriceGross
        {
            get { return Source.UnitPriceGross; }
            set { Source.UnitPriceGross = value; }
        }

        /// <summary>
        /// UnitPriceVat, VatCode and the three totals have no setters, so plugins can read but not
        /// assign them through this wrapper.
        /// </summary>
        public decimal UnitPriceVat
        {
            get { return Source.UnitPriceVat; }
        }

        public decimal NetTotal
        {
            get { return Source.NetTotal; }
        }

        public decimal GrossTotal
        {
            get { return Source.GrossTotal; }
        }

        public decimal VatTotal
        {
            get { return Source.VatTotal; }
        }

    }
}
