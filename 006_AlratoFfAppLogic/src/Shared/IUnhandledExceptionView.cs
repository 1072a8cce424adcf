/*
 * Contract for showing an Exception with a message string; the view also exposes its controller.
 */
using System;

namespace Alrato.Ff.App.Logic.Shared
{
    public interface IUnhandledExceptionView : IControlView
    {
        void LoadException(Exception exception, string message);
        UnhandledExceptionController Controller { get; }
    }
}
