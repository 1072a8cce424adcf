/*
 * Logo placement options; the default value, zero, is Hide.
 */
namespace Alrato.Ff.Core.Entities
{
	public enum LogoAlignment
	{
		Hide = 0,

		Left = 1,

		Center = 2,

		Right = 3
	}
}
