/*
 * Customer chooser contract that exposes a search list controller and a create-customer
 * controller. It can show either one, load a Customer, end editing, and has a read-write ReadOnly
 * flag.
 */
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.Shared
{
    public interface ICustomerChooserView : IControlView
    {
        void ShowSearchList();
        void LoadCustomer(Customer customer);
        CustomerSearchListController SearchList { get; }
        CreateCustomerController CreateCustomer { get; }
        bool ReadOnly { get; set; }
        void EndEdit();
        void ShowCreateCustomer();
    }
}
