using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.UI;
using Alrato.Ff.App.UI.Documents;
using Alrato.Ff.Core.Entities;
using Alrato.Tests.Support;
using Xunit;

namespace Alrato.Tests.Documents
{
	/// <summary>
	/// The program's main window on a test database, as BootStrapper.Run makes it (the shell made
	/// through the boot strapper, its areas with it; errors of the message loop go to the boot
	/// strapper's HandleException), without the start-up of a database. A timer answers the dialogs
	/// that open as a user does: the new-document window with OK on the chosen series, a message box
	/// with the button Answer gives for its text (none: closed); the message boxes are recorded.
	/// </summary>
	public sealed class DocumentsWindow : IDisposable
	{
		readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
		readonly ThreadExceptionEventHandler threadException;

		public DocumentsWindow(FfDatabase db)
		{
			ProgramContext.Use(db);
			BootStrapper = new BootStrapper(new string[0], new[] { typeof(ShellForm).Assembly });
			threadException = (s, e) => BootStrapper.HandleException(null, new Alrato.Data.Exceptions.ExceptionEventArgs(e.Exception));
			Application.ThreadException += threadException;
			Shell = (ShellForm) BootStrapper.CreateView<IShellView>();
			// Run keeps the shell it made; HandleException and the windows of dialogs use it.
			typeof(BootStrapper).GetField("shell", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(BootStrapper, Shell);
			timer.Tick += delegate { AnswerDialogs(); };
			timer.Start();
			Shell.Show();
			Wait(500);
			Shell.Activate(Shell.DocumentsController.View);
			Documents = (DocumentsControl) Shell.DocumentsController.View;
			Wait(300);
		}

		public BootStrapper BootStrapper { get; private set; }

		public ShellForm Shell { get; private set; }

		public DocumentsControl Documents { get; private set; }

		public InvoiceControl Invoice
		{
			get { return (InvoiceControl) Documents.InvoiceController.View; }
		}

		/// <summary>Text and caption of each message box shown.</summary>
		public List<string> MessageBoxes { get; } = new List<string>();

		/// <summary>The button text to press in a message box with the given text; null closes it.</summary>
		public Func<string, string> Answer { get; set; }

		/// <summary>The window of the number series shown last (its caption).</summary>
		public string NewDocumentCaption { get; private set; }

		void AnswerDialogs()
		{
			foreach (Form form in Application.OpenForms.Cast<Form>().ToList()) {
				if (!form.Visible || form.IsDisposed || form == Shell)
					continue;
				var window = form as IControlFormView;
				if (window != null && window.Control is NewDocumentControl) {
					var control = (Control) window.Control;
					NewDocumentCaption = control.Controls.Find("caption", true).Single().Text;
					((Button) control.Controls.Find("ok", true).Single()).PerformClick();
				}
				else if (window != null) {
					// Another window of the program (an error report): recorded and closed.
					MessageBoxes.Add(window.Control.GetType().Name);
					form.Close();
				}
				else {
					// A message box: Mono keeps its text in a field of its form.
					FieldInfo field = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
					string text = field == null ? string.Empty : (string) field.GetValue(form);
					MessageBoxes.Add(form.Text + ": " + text);
					string answer = Answer == null ? null : Answer(text);
					Button button = answer == null ? null : Descendants(form).OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == answer);
					if (button != null)
						button.PerformClick();
					else
						form.Close();
				}
			}
		}

		/// <summary>
		/// Clicks the tool with the mouse (xdotool on the X display of the run), so the click comes
		/// through the message loop, whose errors the program handles.
		/// </summary>
		public static void Click(ToolStripItem item)
		{
			Assert.True(item.Visible && item.Enabled, item.Name + " can't be clicked");
			System.Drawing.Point point = item.Owner.PointToScreen(new System.Drawing.Point(
				item.Bounds.X + item.Bounds.Width / 2, item.Bounds.Y + item.Bounds.Height / 2));
			Wait(100);
			using (var xdotool = System.Diagnostics.Process.Start("xdotool", "mousemove --sync " + point.X + " " + point.Y + " click 1")) {
				while (!xdotool.HasExited)
					Wait(20);
			}
			Wait(500);
		}

		/// <summary>Waits (at most the time given) until the condition holds.</summary>
		public static void WaitFor(Func<bool> condition, int milliseconds)
		{
			DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
			while (!condition() && DateTime.Now < end)
				Wait(50);
		}

		public static ToolStripItem Tool(Control view, string name)
		{
			return Descendants(view).OfType<ToolStrip>().SelectMany(t => t.Items.Cast<ToolStripItem>()).First(i => i.Name == name);
		}

		public static T Find<T>(Control root, string name) where T : Control
		{
			return (T) root.Controls.Find(name, true).First();
		}

		public static IEnumerable<Control> Descendants(Control root)
		{
			foreach (Control child in root.Controls) {
				yield return child;
				foreach (Control grandChild in Descendants(child))
					yield return grandChild;
			}
		}

		public static void Wait(int milliseconds)
		{
			DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
			while (DateTime.Now < end) {
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
		}

		public void Dispose()
		{
			Application.ThreadException -= threadException;
			Shell.Controller.AskForExit = false;
			// The timer still answers what closing shows (a field saved as it loses the focus).
			Shell.Close();
			Shell.Dispose();
			Application.DoEvents();
			timer.Stop();
			timer.Dispose();
		}
	}
}
