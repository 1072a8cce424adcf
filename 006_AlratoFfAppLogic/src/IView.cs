/*
 * Root view contract combining a window handle, UI-thread invocation, disposal, a controller, and
 * visible and wait-cursor flags.
 */
namespace Alrato.Ff.App.Logic
{
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// ISynchronizeInvoke lets callers marshal work onto the view's UI thread through Invoke.
	/// </summary>
	public interface IView : IWin32Window, ISynchronizeInvoke, IDisposable
	{
		ControllerBase Controller { get; }
		bool Visible { get; set; }
		bool UseWaitCursor { get; set; }
	}
}
