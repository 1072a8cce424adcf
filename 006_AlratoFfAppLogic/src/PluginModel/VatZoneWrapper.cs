/*
 * Presents a VAT zone entity to plugins as IVatZone, exposing only its name read-only through a
 * typed source property.
 */
using Alrato.Ff.App.Api;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.PluginModel
{
    public class VatZoneWrapper : EntityWrapper, IVatZone
    {
        public VatZoneWrapper(EntityWrapperContext context, EntityBase source) : base(context, source)
        {
        }

        protected VatZone Source { get { return (VatZone) base.Source; } }

        public string Name
        {
            get { return Source.Name; }
        }
    }
}
