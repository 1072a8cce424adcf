/*
 * Customer creation view contract: its controller, setting an int number and a name, clearing,
 * focusing the name, and loading VAT zones for a Country.
 */
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.Shared
{
    public interface ICreateCustomerView : IControlView
    {
        CreateCustomerController Controller { get; }

        void SetCustomerNumber(int number);
        void Clear();
        void SetCustomerName(string name);
        void FocusName();

        void LoadVatZones(Country country);
    }
}
