/*
 * Named VAT group entity, assigned to sales items.
 */
namespace Alrato.Ff.App.Api
{
    public interface IVatGroup : IEntity
    {
        string Name { get; }
    }
}
