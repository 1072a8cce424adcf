/*
 * Composite view contract that hands out one get-only controller for each company information
 * section: phone numbers, name and address, e-mail addresses, bank accounts and legal company
 * information.
 */
using Alrato.Ff.App.Logic.Shared;

namespace Alrato.Ff.App.Logic.Settings
{
    public interface ICompanyInfoView : IControlView, ICompositeView
    {
        PhoneNumbersController PhoneNumbers { get; }
        NameAndAddressController NameAndAddress { get; }
        EmailAddressesController EmailAddresses { get; }
        BankAccountController BankAccounts { get; }
        LegalCompanyInformationController LegalCompanyInformation { get; }
    }
}
