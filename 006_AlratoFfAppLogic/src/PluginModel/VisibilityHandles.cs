/*
 * Delegate pair for reading and setting a visible flag.
 */
namespace Alrato.Ff.App.Logic.PluginModel
{
	public delegate bool GetVisibleHandle();
	public delegate void SetVisibleHandle(bool visible);
}
