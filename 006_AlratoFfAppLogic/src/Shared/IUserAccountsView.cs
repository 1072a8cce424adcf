/*
 * View contract that receives a QueryNavigator through one setter method.
 */
using Alrato.Data.Query;

namespace Alrato.Ff.App.Logic.Shared
{
    public interface IUserAccountsView : IControlView
    {
        void SetQueryNavigator(QueryNavigator queryNavigator);
    }
}
