/*
 * View contract for offline registration data: a Country entity plus company name, postal code,
 * license key and organisation number strings, all read-write.
 */
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.Registration
{
    public interface IRegisterOfflineLicenseView : IControlView
    {
        Country Country { get; set; }
        string CompanyName { get; set; }
        string PostalCode { get; set; }
        string LicenseKey { get; set; }
        string OrganisationNumber { get; set; }
    }
}
