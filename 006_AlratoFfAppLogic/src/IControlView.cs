/*
 * Embedded view exposing its own controller and its host form's controller; calls can be
 * marshalled across threads.
 */
using System.ComponentModel;

namespace Alrato.Ff.App.Logic {
	public interface IControlView : IView, ISynchronizeInvoke {
		ControlControllerBase Controller { get; }
		FormControllerBase FormController { get; }
		bool Enabled { get; set; }

		void Save();
	}
}
