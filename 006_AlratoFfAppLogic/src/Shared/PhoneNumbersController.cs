/*
 * Shows a collection of phone numbers in a view and creates new entries for that same collection.
 * LoadPhoneNumbers stores the collection in current. It has to run before CreateNew, which passes
 * that collection and two empty strings to Create.PhoneNumber.
 */
namespace Alrato.Ff.App.Logic.Shared
{
    using DataObjects.NET.Remoting.Client.ActionModels;
    using DataObjects.NET.Remoting.Client.ListModels;
    using static DataObjects.NET.Session;

    using Entities=Core.Entities;
    using Alrato.Data.Entities;
    using Alrato.Data;
    using Alrato.Ff.Core.Services;
    using Alrato.Ff.Core;

    /// <summary>
	/// Summary description for PhoneNumbersController.
	/// </summary>
	public class PhoneNumbersController : ControlControllerBase
	{
		public PhoneNumbersController(IPhoneNumbersView view)
			: base(view)
		{
		}

		public IPhoneNumbersView View
		{
			get
			{
				return (IPhoneNumbersView)base.View;
			}
		}


        #region Event handling
        public void LoadPhoneNumbers(DataObjectCollection<Entities.PhoneNumber> collection)
        {
            current = collection;
            View.LoadPhoneNumbers(current);
        }
        #endregion
        #region Creating methods

        /// <summary>
        /// Holds the collection last given to LoadPhoneNumbers, which is the collection CreateNew
        /// creates into.
        /// </summary>
        private DataObjectCollection<Entities.PhoneNumber> current;

        public Entities.PhoneNumber CreateNew()
        {
            // Both text values of the new phone number start empty.
            return Create.PhoneNumber(current, string.Empty, string.Empty);            
        }

        #endregion
	}
}
