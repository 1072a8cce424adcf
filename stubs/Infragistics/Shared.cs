// Stand-in for Infragistics.Shared, written from the callers: WinfraDataSource imports the namespace and uses
// nothing from it, so it holds only this marker that keeps the namespace in the assembly.
namespace Infragistics.Shared
{
	internal static class NamespaceMarker
	{
	}
}
