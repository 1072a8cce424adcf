/*
 * Presents a core customer to plugins. Number, salutation and name pass straight through, while
 * addresses are converted between plugin wrappers and core entities via the shared wrapper
 * context.
 */
using Alrato.Ff.App.Api;

namespace Alrato.Ff.App.Logic.PluginModel
{
    public class CustomerWrapper : EntityWrapper, ICustomer
    {
        public CustomerWrapper(EntityWrapperContext context, Core.Entities.EntityBase source)
            : base(context, source)
        {}

        /// <summary>
        /// Hides the base Source with a cast, so an entity that is not a Customer fails here on
        /// first access.
        /// </summary>
        protected new Core.Entities.Customer Source
        {
            get { return (Core.Entities.Customer) base.Source; }
        }

        #region ICustomer Members

        public int Number
        {
            get { return Source.Number; }
            set { Source.Number = value; }
        }

        public string Salutation
        {
            get { return Source.Salutation; }
            set { Source.Salutation = value; }
        }

        public string Name
        {
            get { return Source.Name; }
            set { Source.Name = value; }
        }

        /// <summary>
        /// A read returns the context's cached wrapper for the stored address, or null when none is
        /// set. A write stores a snapshot of the resolved core address, and null clears the
        /// address.
        /// </summary>
        public IAddress BillingAddress
        {
            get { return Context.Get<IAddress>(Source.BillingAddress); }
            set
            {
                // Resolve throws NotSupportedException if the value is not one of this layer's
                // wrappers.
                var address = Context.Resolve<Core.Entities.Address>(value);
                if (address != null) // clone
                    address = address.GetSnapshot();
                Source.BillingAddress = address;
            }
        }

        public IAddress DeliveryAddress
        {
            get { return Context.Get<IAddress>(Source.DeliveryAddress); }
            set
            {
                var address = Context.Resolve<Core.Entities.Address>(value);
                if (address != null) // clone
                    address = address.GetSnapshot();
                Source.DeliveryAddress = address;
            }
        }

        #endregion
    }
}
