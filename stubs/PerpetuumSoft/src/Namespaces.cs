// Part of the PerpetuumSoft Reporting stand-in. Callers import PerpetuumSoft.Reporting.Services and
// PerpetuumSoft.Reporting.Services.Emailing without using any type of them; these internal markers
// only keep those imports resolvable.
namespace PerpetuumSoft.Reporting.Services
{
	internal static class NamespaceMarker
	{
	}
}

namespace PerpetuumSoft.Reporting.Services.Emailing
{
	internal static class NamespaceMarker
	{
	}
}
