namespace Alrato.Ff.App.Api
{
    /// <summary>
    /// The common root of every object handed to plugins (addresses, customers, vouchers ...).
    /// </summary>
    public interface IEntity
    {
    }
}
