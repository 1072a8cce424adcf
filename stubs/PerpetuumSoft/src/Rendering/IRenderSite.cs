// Stands for PerpetuumSoft.Reporting.Rendering.IRenderSite: the caller's side of a render, told of
// its start, progress, end and errors, and able to cancel it.
using System;
using PerpetuumSoft.Reporting.DOM;

namespace PerpetuumSoft.Reporting.Rendering
{
	public interface IRenderSite
	{
		/// <summary>
		/// Called before the first page is rendered.
		/// </summary>
		void ProgressStart();

		/// <summary>
		/// Called after rendering, also when it failed.
		/// </summary>
		void ProgressEnd();

		void ShowProgress(string state, string subState);

		/// <summary>
		/// Called with an error in the template itself (a data path that cannot be read as one).
		/// </summary>
		void ShowError(Exception e);

		void DocumentCompleted(Document document);

		/// <summary>
		/// Called when rendering stopped because CancelRender was raised.
		/// </summary>
		void NotifyCancelRendering();

		/// <summary>
		/// Called with an error raised while a data path was read.
		/// </summary>
		void HandleException(Exception e);

		/// <summary>
		/// Returns true when rendering goes on after the error (the item is left empty); false stops
		/// it with the error.
		/// </summary>
		bool HandleRenderingException(Exception e);

		/// <summary>
		/// Raised by the site to stop the render.
		/// </summary>
		event EventHandler CancelRender;
	}
}
