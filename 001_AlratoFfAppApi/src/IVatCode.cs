/*
 * Named VAT code entity carrying its rate as a decimal.
 */
namespace Alrato.Ff.App.Api
{
    public interface IVatCode : IEntity
    {
        string Name { get; }

        decimal Rate { get; }
    }
}
