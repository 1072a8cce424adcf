/*
 * Window view with the Form members that controllers use: modal or modeless showing, title,
 * control box, dialog result, closing events and Close. ISynchronizeInvoke lets other threads
 * marshal calls onto it.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace Alrato.Ff.App.Logic {
	public interface IFormView : IView, ISynchronizeInvoke {
		FormControllerBase Controller { get; }

		DialogResult ShowDialog();
		DialogResult ShowDialog(IWin32Window owner);

		FormStartPosition StartPosition { get; set; }

		void Show();
		void Show(IWin32Window owner);

		event System.EventHandler Shown;
		event System.EventHandler Closed;
		event System.Windows.Forms.FormClosingEventHandler FormClosing;
		string Text { get; set; }
		bool ControlBox { get; set; }

		void Close();

		DialogResult DialogResult { get; set; }
	}
}
