/*
 * Presents a VAT code entity to plugins as IVatCode with a read-only name and rate; the sales item
 * wrapper hands these out through its context.
 */
using Alrato.Ff.App.Api;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.PluginModel
{
    public class VatCodeWrapper : EntityWrapper, IVatCode
    {
        public VatCodeWrapper(EntityWrapperContext context, EntityBase source) : base(context, source)
        {
        }

        protected VatCode Source { get { return (VatCode) base.Source; } }

        public string Name
        {
            get { return Source.Name; }
        }

        public decimal Rate
        {
            get { return Source.Rate; }
        }
    }
}
