/*
 * View contract that loads a collection of PhoneNumber entities.
 */
using Alrato.Ff.Core.Entities;
using Alrato.Data.Entities;

namespace Alrato.Ff.App.Logic.Shared
{
    public interface IPhoneNumbersView : IControlView
    {
		void LoadPhoneNumbers(DataObjectCollection<PhoneNumber> collection);
    }
}
