/*
 * Read-only postal address entity that also carries the VAT zone it belongs to.
 */
namespace Alrato.Ff.App.Api
{
    public interface IAddress : IEntity
    {
        string Address1 { get; }

        string Address2 { get; }

        string Address3 { get; }

        string City { get; }

        string PostalCode { get; }

        string Country { get; }

        IVatZone VatZone { get; }
    }
}
