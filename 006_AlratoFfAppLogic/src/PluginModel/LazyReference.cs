/*
 * Delegate that returns a T when invoked, so a value can be obtained on demand.
 */
namespace Alrato.Ff.App.Logic.PluginModel
{
	public delegate T LazyReferenceDelegate<T>();
}
