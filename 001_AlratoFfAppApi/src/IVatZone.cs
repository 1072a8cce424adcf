namespace Alrato.Ff.App.Api
{
    /// <summary>
    /// Named VAT zone entity, referenced by addresses and sales documents.
    /// </summary>
    public interface IVatZone : IEntity
    {
        string Name { get; }
    }
}
