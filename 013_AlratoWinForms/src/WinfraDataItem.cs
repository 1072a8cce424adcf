/*
 * Wraps any object in a read-only Data field.
 */
using DataObjects.NET;

namespace Alrato.WinForms
{
	public class WinfraDataItem
	{
		public readonly object Data;
		public WinfraDataItem(object data)
		{
			this.Data = data;
		}
	}
}
