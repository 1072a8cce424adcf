// The data contracts of the online service `Common` (the classes a generated proxy carries beside it),
// written from the proxy's method signatures and from what the program reads and sets on them.
using System;
using System.Xml.Serialization;

namespace Alrato.Common.CommonService {

    /// <summary>
    /// Base of the contracts the service returns. An object that occurs more than once in one answer is
    /// sent in full once and elsewhere as a linked copy that carries only its LinkingId
    /// (see OnlineService.LinkWrappers).
    /// </summary>
    [XmlInclude(typeof(UserAccountData))]
    [XmlInclude(typeof(CompanyProfileData))]
    [XmlInclude(typeof(CountryData))]
    [XmlInclude(typeof(CurrencyData))]
    [XmlInclude(typeof(LicenseTemplateData))]
    [XmlInclude(typeof(LicenseData))]
    [XmlInclude(typeof(InvoiceData))]
    [XmlInclude(typeof(ProductReleaseData))]
    [XmlInclude(typeof(ProductReleasePackageData))]
    [XmlInclude(typeof(ProductMessageData))]
    [XmlInclude(typeof(CustomerMessageData))]
    public class DataObjectWrapper {
        public int LinkingId { get; set; }
        public bool IsLinked { get; set; }
    }

    public enum FsProduct {
        Debitor,
        Finance,
        FinanceForAndroid,
        FastReportCSharp,
        Sandwich,
    }

    public class Credentials {
        public string Email { get; set; }
        public string Password { get; set; }
        public FsProduct Product { get; set; }
        public int UserAccountID { get; set; }
    }

    public class UserAccountData : DataObjectWrapper {
        public int UserAccountID { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public CompanyProfileData[] CompanyProfiles { get; set; }
    }

    public class CountryData : DataObjectWrapper {
        public string CountryCode { get; set; }
    }

    public class CurrencyData : DataObjectWrapper {
    }

    public class CompanyProfileData : DataObjectWrapper {
        public int Number { get; set; }
        public string Name { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string PostalCode { get; set; }
        public string City { get; set; }
        public CountryData Country { get; set; }
        public string Telephone { get; set; }
        public string Email { get; set; }
        public string OrganisationNumber { get; set; }
        public UserAccountData UserAccount { get; set; }
        public LicenseData[] Licenses { get; set; }
    }

    public class LicenseTemplateData : DataObjectWrapper {
        public long Id { get; set; }
        public decimal Price { get; set; }
        public bool Trial { get; set; }
        public DateTime ValidUntilCalculated { get; set; }
    }

    public class LicenseData : DataObjectWrapper {
        public string Key { get; set; }
        public LicenseTemplateData Template { get; set; }
        public CompanyProfileData CompanyProfile { get; set; }
    }

    /// <summary>The billing address of a licence request.</summary>
    public class Address {
        public string Name { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string PostalCode { get; set; }
        public string City { get; set; }
    }

    [XmlInclude(typeof(DirectDebitPayment))]
    public class PaymentInfo {
    }

    public class DirectDebitPayment : PaymentInfo {
        public string AccountHolder { get; set; }
        public string AccountNumber { get; set; }
        public string BankCode { get; set; }
        public string BankName { get; set; }
    }

    /// <summary>An invoice of the vendor to the customer; Report is the serialized report document.</summary>
    public class InvoiceData : DataObjectWrapper {
        public string Report { get; set; }
    }

    /// <summary>A message shown in the program's message window.</summary>
    public class ApplicationMessage {
        public string Subject { get; set; }
        public string Body { get; set; }
        public bool ShowClose { get; set; }
    }

    public class ProductMessageData : DataObjectWrapper {
        public DateTime MessageDate { get; set; }
        public ApplicationMessage Message { get; set; }
    }

    public class CustomerMessageData : DataObjectWrapper {
        public DateTime MessageDate { get; set; }
        public ApplicationMessage Message { get; set; }
    }

    public class ProductReleaseData : DataObjectWrapper {
        public FsProduct Product { get; set; }
        public int MajorVersion { get; set; }
        public int MinorVersion { get; set; }
        public int BuildNumber { get; set; }
        public int Revision { get; set; }
        /// <summary>The package to upgrade to from this release, or null.</summary>
        public ProductReleasePackageData AutoUpgradeTo { get; set; }
    }

    public class ProductReleasePackageData : DataObjectWrapper {
        public ProductReleaseData ProductRelease { get; set; }
        public string SetupUrl { get; set; }
        public string ExecuteArguments { get; set; }
        public ApplicationMessage AvailableMessage { get; set; }
        public ApplicationMessage StartInstallMessage { get; set; }
    }

    public class EmailAttachment {
        public string FileName { get; set; }
        public string ContentType { get; set; }
        public byte[] Data { get; set; }
    }

    public class EmailMessage {
        public string Sender { get; set; }
        public string Recipients { get; set; }
        public string BlindCopyTo { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public bool Html { get; set; }
        public bool RequestReadReceipt { get; set; }
        public bool RequestDeliveryNotifications { get; set; }
        public EmailAttachment[] Attachments { get; set; }
    }
}
