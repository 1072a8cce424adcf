/*
 * Delegate type for a parameterless factory that returns a TType.
 */
namespace Alrato.Ff.Core.Entities
{
	public delegate TType GetTypeInstanceHandler<TType>();
}
