/*
 * Defines a view contract for billing address, bank account and VAT number fields as strings, plus
 * a UseDirectDebit flag. Every member has a getter and a setter, so values can be put into the
 * view and read back from it.
 */
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.Registration
{
    public interface IRegisterLicensePaymentView : IControlView
    {
        string BillingName { get; set; }
        string BillingAddress1 { get; set; }
        string BillingAddress2 { get; set; }
        string BillingPostalCode { get; set; }
        string BillingCity { get; set; }

        string AccountHolder { get; set; }
        string AccountNumber { get; set; }
        string BankCode { get; set; }
        string BankName { get; set; }

        bool UseDirectDebit { get; set; }

        string BillingSalutation { get; set; }
        string BillingCompany { get; set; }
        string VatNumber { get; set; }
    }
}
