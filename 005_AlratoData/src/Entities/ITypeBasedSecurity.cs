namespace Alrato.Data.Entities
{
    /// <summary>
    /// Marks a persistent type whose objects are guarded by per-type create, read, change and
    /// delete permissions (TypeBasedSecurityService, GenericPermission).
    /// </summary>
    public interface ITypeBasedSecurity
    {
    }
}
