/*
 * Shows a collection of e-mail addresses in a view and creates new entries for that same
 * collection. LoadEmailAddresses stores the collection in current. It must be called before
 * CreateNew, which passes that collection and two empty strings to Create.EmailAddress.
 */
namespace Alrato.Ff.App.Logic.Shared
{
    using DataObjects.NET.Remoting.Client.ActionModels;
    using DataObjects.NET.Remoting.Client.ListModels;
    using static DataObjects.NET.Session;
    using Entities = Core.Entities;
    using Alrato.Data.Entities;
    using Alrato.Data;
    using Alrato.Ff.Core.Services;

    /// <summary>
    /// Summary description for EmailAddressesController.
    /// </summary>
    public class EmailAddressesController : ControlControllerBase
    {
        public EmailAddressesController(IEmailAddressesView view)
            : base(view)
        {
        }

        public IEmailAddressesView View
        {
            get
            {
                return (IEmailAddressesView)base.View;
            }
        }


        #region Event handling
        public void LoadEmailAddresses(DataObjectCollection<Entities.EmailAddress> collection)
        {
            current = collection;
            View.LoadEmailAddresses(current);
        }
        #endregion
        #region Creating methods

        /// <summary>
        /// The collection most recently loaded; CreateNew creates into it.
        /// </summary>
        private DataObjectCollection<Entities.EmailAddress> current;

        public Entities.EmailAddress CreateNew()
        {
            // The new address starts with both text values empty, ready for the user to fill in.
            return Create.EmailAddress(current, string.Empty, string.Empty);
        }

        #endregion
    }
}
