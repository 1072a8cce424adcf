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
using Alrato.Tests.Documents;
using Alrato.Tests.Support;

namespace Alrato.Tests.Shared
{
	/// <summary>
	/// The program's main window on a test database with the invoice editor open, as BootStrapper.Run
	/// makes it (errors of the message loop go to the boot strapper's HandleException). A timer stands
	/// in for the user at the dialogs that open: a file dialog gets the path SaveAs (typed into its
	/// file name and Save pressed), a message box the button Answer gives for its text (none: closed),
	/// a control view's window goes once to OnWindow; a modal window still open after 20 s is closed.
	/// Message boxes and windows are recorded.
	/// </summary>
	public sealed class OutputWindow : IDisposable
	{
		readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
		readonly ThreadExceptionEventHandler threadException;
		readonly Dictionary<Form, DateTime> seen = new Dictionary<Form, DateTime>();

		public OutputWindow(FfDatabase db)
		{
			ProgramContext.Use(db);
			BootStrapper = new BootStrapper(new string[0], new[] { typeof(ShellForm).Assembly });
			threadException = (s, e) => BootStrapper.HandleException(null, new Alrato.Data.Exceptions.ExceptionEventArgs(e.Exception));
			Application.ThreadException += threadException;
			Shell = (ShellForm) BootStrapper.CreateView<IShellView>();
			typeof(BootStrapper).GetField("shell", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(BootStrapper, Shell);
			timer.Tick += delegate { AnswerDialogs(); };
			timer.Start();
			Shell.Show();
			Wait(500);
			Shell.Activate(Shell.DocumentsController.View);
			Wait(300);
		}

		public BootStrapper BootStrapper { get; private set; }

		public ShellForm Shell { get; private set; }

		/// <summary>The invoice editor showing the invoice, as ShellController.OpenVoucher opens it.</summary>
		public InvoiceControl Open(Invoice invoice)
		{
			Shell.Controller.OpenVoucher(invoice);
			Wait(500);
			return (InvoiceControl) ((DocumentsControl) Shell.DocumentsController.View).InvoiceController.View;
		}

		public string SaveAs { get; set; }

		public Func<string, string> Answer { get; set; }

		public Action<Control> OnWindow { get; set; }

		public List<string> MessageBoxes { get; } = new List<string>();

		public List<Control> Windows { get; } = new List<Control>();

		/// <summary>The details of the errors shown in the error dialog.</summary>
		public string Errors { get; private set; } = string.Empty;

		void AnswerDialogs()
		{
			foreach (Form form in Application.OpenForms.Cast<Form>().ToList()) {
				if (!form.Visible || form.IsDisposed || form == Shell)
					continue;
				if (seen.ContainsKey(form)) {
					// A modal window nobody answers would hold the test in its loop: given up after a while.
					if (form.Modal && DateTime.Now - seen[form] > TimeSpan.FromSeconds(20))
						form.BeginInvoke((MethodInvoker) form.Close);
					continue;
				}
				seen.Add(form, DateTime.Now);
				var window = form as IControlFormView;
				if (window != null) {
					Windows.Add((Control) window.Control);
					TextBox details = DocumentsWindow.Descendants((Control) window.Control).OfType<TextBox>().FirstOrDefault(t => t.Name == "details");
					if (details != null)
						Errors += details.Text + Environment.NewLine;
					if (OnWindow != null)
						form.BeginInvoke((MethodInvoker) delegate { OnWindow((Control) window.Control); });
				}
				else if (form.GetType().Name == "DialogForm") {
					// Mono's file dialog: the editable combo box holds the file name.
					ComboBox name = DocumentsWindow.Descendants(form).OfType<ComboBox>()
						.FirstOrDefault(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown);
					if (SaveAs != null && name != null) {
						name.Text = SaveAs;
						Press(form, "Save");
					}
					else
						Press(form, "Cancel");
				}
				else {
					FieldInfo field = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
					string text = field == null ? string.Empty : (string) field.GetValue(form);
					MessageBoxes.Add(form.Text + ": " + text);
					string answer = Answer == null ? null : Answer(text);
					if (answer == null || !Press(form, answer))
						form.BeginInvoke((MethodInvoker) form.Close);
				}
			}
		}

		/// <summary>Clicks the button with the given text (without its mnemonic) of the form, later, from the message loop.</summary>
		public static bool Press(Control form, string text)
		{
			Button button = DocumentsWindow.Descendants(form).OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == text);
			if (button == null)
				return false;
			form.BeginInvoke((MethodInvoker) button.PerformClick);
			return true;
		}

		/// <summary>Runs the message loop until the condition holds or the seconds have passed.</summary>
		public static bool WaitFor(Func<bool> condition, int seconds)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (!condition()) {
				if (DateTime.Now > end)
					return false;
				Wait(50);
			}
			return true;
		}

		public static void Wait(int milliseconds)
		{
			DocumentsWindow.Wait(milliseconds);
		}

		public void Dispose()
		{
			Application.ThreadException -= threadException;
			foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
				if (form != Shell && form is IControlFormView)
					form.Close();
			Shell.Controller.AskForExit = false;
			Shell.Close();
			Shell.Dispose();
			Application.DoEvents();
			timer.Stop();
			timer.Dispose();
		}
	}
}
