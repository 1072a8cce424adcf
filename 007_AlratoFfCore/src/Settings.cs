/*
 * Exposes the fixed product identifier and reads localized strings from the project's resource
 * set, using the resource culture.
 */
using Alrato.Common;
using CommonService = Alrato.Common.CommonService;
using Alrato.Ff.Core.Properties;

namespace Alrato.Ff.Core
{
	public static class Settings
	{
		/// <summary>
		/// A compile-time constant, so its value is built into any code that uses it.
		/// </summary>
		public const CommonService.FsProduct CurrentProduct = CommonService.FsProduct.Debitor;

		/// <summary>
		/// ResourceManager.GetString returns null for an unknown key; when Resources.Culture is
		/// null, the current UI culture is used.
		/// </summary>
		public static string GetResourceString(string key)
		{
			return Resources.ResourceManager.GetString(key, Resources.Culture);
		}
	}
}
