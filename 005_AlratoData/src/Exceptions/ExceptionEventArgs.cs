/*
 * ExceptionEventArgs carries an exception and an optional message as event data; Message is null
 * when the single-argument constructor is used.
 */
namespace Alrato.Data.Exceptions
{
  using System;

  public class ExceptionEventArgs : EventArgs
  {
    private readonly Exception _ex;
    private readonly string _msg;

    public ExceptionEventArgs(Exception ex)
    {
      _ex = ex;
    }

    public ExceptionEventArgs(Exception ex, string msg)
    {
      _msg = msg;
      _ex = ex;
    }

    public Exception Exception
    {
      get { return _ex; }
    }

    public string Message
    {
      get { return _msg; }
    }
  }
}
