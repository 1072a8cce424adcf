/*
 * Checks that a plug-in assembly placed in a Plugins folder beside the test's base directory is
 * picked up by BootStrapper. The plug-in adds a "Show invoice number" entry under the invoice
 * editor's Actions menu, and that entry opens a form naming the invoice. The test builds a
 * database with a licensed profile and two invoices, then calls BootStrapper's private
 * InitializePlugins and sets its private shell field through reflection, without running
 * BootStrapper.Run. It then opens the second invoice in the shell, clicks the action and reads the
 * form that appears. The inner finally closes the shell without the exit question, and the outer
 * one deletes the Plugins folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.UI;
using Alrato.Ff.App.UI.Documents;
using Alrato.Ff.Core.Entities;
using Alrato.Tests.Documents;
using Alrato.Tests.Support;
using Xunit;

namespace Alrato.Tests.Plugins
{
	/// <summary>
	/// The example plug-in (examples/InvoiceNumberPlugin), as the build puts it into the
	/// program's Plugins folder, loaded by the boot strapper's plug-in loading of BootStrapper.Run
	/// before the main window is made; its action in the Actions menu of the invoice editor.
	/// </summary>
	public class InvoiceNumberPluginTests
	{
		[Fact]
		public void ExampleActionInTheInvoiceEditorShowsTheInvoiceNumber()
		{
			// The program's Plugins folder, beside the program code the test runs.
			string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
			string plugins = Path.Combine(baseDirectory, "Plugins");
			Directory.CreateDirectory(plugins);
			// The source path is relative to the base directory: three levels up, then into the
			// application's Debug output. The last argument lets the copy overwrite a file left by
			// an earlier run.
			File.Copy(Path.Combine(baseDirectory, "../../../003_AlratoFf/bin/Debug/Plugins/InvoiceNumberPlugin.dll"), Path.Combine(plugins, "InvoiceNumberPlugin.dll"), true);
			try {
				using (var db = new FfDatabase()) {
					CompanyProfile profile = db.CreateCompanyProfile("Plugins Ltd");
					db.StoreLicense(profile);
					Invoice invoice = null;
					int number = 0;
					db.Session.ExecTransactionally(delegate {
						// Two invoices are created and the second is the one opened. Its number is
						// captured so the form can be shown to name this invoice and not the
						// first.
						db.Session.CreateObject<Invoice>(profile);
						invoice = db.Session.CreateObject<Invoice>(profile);
						number = invoice.Number;
					});

					ProgramContext.Use(db);
					var bootStrapper = new BootStrapper(new string[0], new[] { typeof(ShellForm).Assembly });
					const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
					// InitializePlugins is private, so it is found with the non-public instance
					// flags. The delegate passed takes a string and does nothing.
					typeof(BootStrapper).GetMethod("InitializePlugins", flags).Invoke(bootStrapper, new object[] { (Action<string>) delegate { } });
					var shell = (ShellForm) bootStrapper.CreateView<IShellView>();
					// The created shell is written into BootStrapper's private shell field, so the
					// bootstrapper refers to the same window the test drives.
					typeof(BootStrapper).GetField("shell", flags).SetValue(bootStrapper, shell);
					shell.Show();
					try {
						// The waits let the window and then the opened invoice finish loading
						// before the views are cast and searched for the Actions button.
						DocumentsWindow.Wait(500);
						shell.Controller.OpenVoucher(invoice);
						DocumentsWindow.Wait(300);
						var view = (InvoiceControl) ((DocumentsControl) shell.DocumentsController.View).InvoiceController.View;
						var actions = (ToolStripDropDownButton) DocumentsWindow.Tool(view, "Actions");
						var folder = (ToolStripMenuItem) actions.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "Actions");
						ToolStripItem action = folder.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "Show invoice number");
						Assert.True(actions.Available);

						action.PerformClick();
						// The click may open the form only after the current handlers have run, so
						// the test waits up to two seconds for a form named "InvoiceNumber".
						DocumentsWindow.WaitFor(() => Application.OpenForms["InvoiceNumber"] != null, 2000);
						Form shown = Application.OpenForms["InvoiceNumber"];
						Assert.NotNull(shown);
						Assert.StartsWith("Invoice " + number + ", due ", shown.Controls["text"].Text);
						shown.Close();
					}
					finally {
						// AskForExit is cleared so that Close does not stop on a question about
						// exiting.
						shell.Controller.AskForExit = false;
						shell.Close();
						shell.Dispose();
					}
				}
			}
			finally {
				Directory.Delete(plugins, true);
			}
		}
	}
}
