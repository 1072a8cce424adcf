using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.UI;
using Alrato.Ff.App.UI.Journal;
using Alrato.Ff.Core.Entities;
using Alrato.Tests.Support;

namespace Alrato.Tests.Journal
{
	/// <summary>
	/// The program's main window on a test database with its Journals area shown, as BootStrapper.Run
	/// makes it (the shell and its areas through the boot strapper, controllers active). While Answer
	/// is set, a timer hands it each other window that opens (once), as a user at the screen.
	/// </summary>
	sealed class JournalsWindow : IDisposable
	{
		readonly Timer timer = new Timer { Interval = 100 };
		readonly List<Form> seen = new List<Form>();
		readonly System.Threading.ThreadExceptionEventHandler threadException;

		public JournalsWindow(FfDatabase db)
		{
			ProgramContext.Use(db);
			ControllerBase.IsActive = true;
			BootStrapper = new BootStrapper(new string[0], new[] { typeof(ShellForm).Assembly });
			Shell = (ShellForm) BootStrapper.CreateView<IShellView>();
			typeof(BootStrapper).GetField("shell", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(BootStrapper, Shell);
			threadException = (s, e) => BootStrapper.HandleException(null, new Alrato.Data.Exceptions.ExceptionEventArgs(e.Exception));
			Application.ThreadException += threadException;
			Shell.Width = 1200;
			Shell.Height = 800;
			Shell.Show();
			Wait(300);
			Journals = (JournalsControl) Shell.JournalsController.View;
			Shell.Activate(Journals);
			timer.Tick += delegate { AnswerWindows(); };
			timer.Start();
			Wait(200);
		}

		public BootStrapper BootStrapper { get; private set; }

		public ShellForm Shell { get; private set; }

		public JournalsControl Journals { get; private set; }

		/// <summary>What the user does in a window that opened; null leaves it.</summary>
		public Action<Form> Answer { get; set; }

		/// <summary>The page's journal, shown.</summary>
		public T Show<T>() where T : JournalControlBase
		{
			T journal = Descendants(Journals).OfType<T>().Single();
			Journals.Activate(journal);
			Wait(300);
			return journal;
		}

		void AnswerWindows()
		{
			foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
				if (form != Shell && form.Visible && !form.IsDisposed && !seen.Contains(form) && Answer != null) {
					seen.Add(form);
					Answer(form);
				}
		}

		/// <summary>The view of a window the boot strapper made (null for another window).</summary>
		public static T ViewOf<T>(Form form) where T : class
		{
			var window = form as IControlFormView;
			return window == null ? null : window.Control as T;
		}

		/// <summary>Clicks the button as the mouse does, once the current handler returned.</summary>
		public static void Press(Control root, string name)
		{
			var button = (Button) Descendants(root).Single(c => c.Name == name);
			button.BeginInvoke((MethodInvoker) button.PerformClick);
		}

		/// <summary>Clicks the journal's tool as the mouse does: posted to the message loop.</summary>
		public static void Tool(JournalControlBase journal, string key)
		{
			ToolStrip tools = journal.Controls.OfType<ToolStrip>().Single();
			ToolStripItem item = tools.Items[key];
			tools.BeginInvoke((MethodInvoker) delegate {
				typeof(ToolStrip).GetMethod("OnItemClicked", BindingFlags.Instance | BindingFlags.NonPublic)
					.Invoke(tools, new object[] { new ToolStripItemClickedEventArgs(item) });
			});
			Wait(1500);
		}

		/// <summary>Selects the rows of the vouchers as a user does with Ctrl and the mouse.</summary>
		public static void Select(JournalControlBase journal, params Voucher[] vouchers)
		{
			DataGridView grid = Descendants(journal).OfType<DataGridView>().Single();
			grid.ClearSelection();
			foreach (DataGridViewRow row in grid.Rows)
				if (vouchers.Any(v => Equals(row.Cells["ID"].Value, v.ID)))
					row.Selected = true;
			Application.DoEvents();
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
				System.Threading.Thread.Sleep(20);
			}
		}

		public void Dispose()
		{
			foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
				if (form != Shell && form.Visible)
					form.Close();
			Application.ThreadException -= threadException;
			Shell.Controller.AskForExit = false;
			Shell.Close();
			Shell.Dispose();
			Application.DoEvents();
			timer.Stop();
			timer.Dispose();
			ControllerBase.IsActive = false;
		}
	}
}
