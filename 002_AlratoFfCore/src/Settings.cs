/*
 * Global settings: a localized string lookup by key through the shared resource manager and its
 * culture, plus a constant naming the product this build targets.
 */
using Alrato.Common.CommonService;
using System.Runtime.CompilerServices;

namespace Alrato.Ff.Core {
	/// <summary>
	/// General settings.
	/// </summary>
	public static class Settings {
		[MethodImpl( MethodImplOptions.NoInlining )]
		public static string GetResourceString(string key) {
			return Alrato.Ff.Localization.Strings.ResourceManager.GetString(key, Alrato.Ff.Localization.Strings.Culture);
		}
		public const FsProduct CurrentProduct = FsProduct.GalsarixInvoicing_English;
	}
}
