/*
 * Customer search list contract: load customers from a QueryResult, set the search text, select a
 * given customer or the first one, focus search, and toggle a create-customer option.
 */
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.Shared
{
    public interface ICustomerSearchListView : IControlView
    {
        void LoadCustomerList(DataObjects.NET.QueryResult customers);
        void SetSearchString(string text);
        void SelectCustomer(Customer customer);
        void FocusSearch();
        void SelectFirst();
        bool ShowCreateCustomer { get; set; }
    }
}
