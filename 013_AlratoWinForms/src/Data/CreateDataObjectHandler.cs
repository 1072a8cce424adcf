/*
 * Declares a handler signature taking a sender and CreateDataObjectArgs.
 */
namespace Alrato.WinForms.Data
{
	public delegate void CreateDataObjectHandler(object sender, CreateDataObjectArgs e);
}
