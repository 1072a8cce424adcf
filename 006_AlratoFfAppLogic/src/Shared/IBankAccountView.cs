/*
 * View contract that binds a single BankAccount entity.
 */
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.Shared
{
    public interface IBankAccountView : IControlView
    {
        void SetDataBinding(BankAccount bankAccount);
    }
}
