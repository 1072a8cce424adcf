/*
 * Read-only company entity with a name and an address.
 */
namespace Alrato.Ff.App.Api
{
    public interface ICompany : IEntity
    {
        string Name { get; }

        IAddress Address { get; }
    }
}
