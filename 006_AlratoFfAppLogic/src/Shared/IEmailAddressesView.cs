/*
 * View contract that loads a collection of EmailAddress entities.
 */
using Alrato.Data.Entities;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.Shared
{
    public interface IEmailAddressesView : IControlView
    {
        void LoadEmailAddresses(DataObjectCollection<EmailAddress> collection);
    }
}
