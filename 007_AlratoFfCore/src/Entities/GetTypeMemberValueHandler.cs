/*
 * Delegate type that maps a TType argument to a TValue result.
 */
namespace Alrato.Ff.Core.Entities
{
	public delegate TValue GetTypeMemberValueHandler<TValue, TType>(TType options);
}
