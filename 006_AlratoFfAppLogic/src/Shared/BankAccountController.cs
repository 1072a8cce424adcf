/*
 * Binds a single bank account to its view. LoadBankAccount hands the entity to the view's
 * SetDataBinding, and the controller keeps no state of its own.
 */
namespace Alrato.Ff.App.Logic.Shared
{
    using DataObjects.NET.Remoting.Client.ActionModels;
    using DataObjects.NET.Remoting.Client.ListModels;
    using static DataObjects.NET.Session;

    using Core.Entities;

    public class BankAccountController : ControlControllerBase
    {
        public BankAccountController(IBankAccountView view)
            : base(view)
        {
        }

        public IBankAccountView View
        {
            get
            {
                return (IBankAccountView)base.View;
            }
        }

        #region Public methods
        public void LoadBankAccount(BankAccount bankAccount)
        {
            View.SetDataBinding(bankAccount);
        }
        #endregion
    }
}
