/*
 * Editable customer entity with separate billing and delivery addresses alongside number,
 * salutation and name.
 */
namespace Alrato.Ff.App.Api
{
    public interface ICustomer : IEntity
    {
        int Number { get; set; }

        string Salutation { get; set; }

        string Name { get; set; }

        IAddress BillingAddress { get; set; }

        IAddress DeliveryAddress { get; set; }
    }
}
