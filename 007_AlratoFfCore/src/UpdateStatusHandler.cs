/*
 * Declares a callback type that receives a status string and returns nothing.
 */
namespace Alrato.Ff.Core
{
	public delegate void UpdateStatusHandler(string status);
}
