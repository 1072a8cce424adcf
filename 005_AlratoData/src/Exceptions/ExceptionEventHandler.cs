/*
 * Delegate type for handlers taking a sender and an ExceptionEventArgs.
 */
namespace Alrato.Data.Exceptions
{
  public delegate void ExceptionEventHandler(object sender, ExceptionEventArgs e);
}
