namespace Alrato.Ff.App.Api
{
    /// <summary>
    /// A delivery note is a document with item lines and no prices.
    /// </summary>
    public interface IDeliveryNote : IItemsDocument
    {
    }
}
