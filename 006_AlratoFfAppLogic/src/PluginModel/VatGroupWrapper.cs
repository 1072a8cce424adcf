/*
 * Presents a VAT group entity to plugins as IVatGroup with a read-only name, cast from the base
 * source on each read.
 */
using Alrato.Ff.App.Api;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.PluginModel
{
    public class VatGroupWrapper : EntityWrapper, IVatGroup
    {
        public VatGroupWrapper(EntityWrapperContext context, EntityBase source) : base(context, source)
        {
        }

        public string Name
        {
            get { return ((VatGroup) Source).Name; }
        }
    }
}
