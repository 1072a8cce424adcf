using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Alrato.Common;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Registration;
using Xunit;

namespace Alrato.Tests.Shell
{
    /// <summary>
    /// Started with no database, OK on the select-database dialog's default creates the default
    /// database (&lt;name&gt;.ffen) in the user's folder and the link that later starts open;
    /// without the link, the dialog offers that database to open.
    /// </summary>
    public class DefaultDatabaseTests
    {
        /// <summary>
        /// Mono reads the user's folder (HOME) once per process: the test runs again in a test runner of its
        /// own whose HOME is a new temp folder (with the user's Mono config, which maps the Firebird client).
        /// </summary>
        [Fact]
        public void OkOnTheDefaultCreatesTheDefaultDatabase()
        {
            string home = Environment.GetEnvironmentVariable("ALRATO_TEST_HOME");
            if (home == null)
            {
                home = Path.Combine(Path.GetTempPath(), "alrato-home-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(Path.Combine(home, ".mono"));
                File.Copy(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".mono", "config"),
                    Path.Combine(home, ".mono", "config"));
                string runner = Environment.GetCommandLineArgs()[0];
                var psi = new ProcessStartInfo("mono", string.Format("\"{0}\" \"{1}\" -noshadow -method {2}.OkOnTheDefaultCreatesTheDefaultDatabase",
                    runner, typeof(DefaultDatabaseTests).Assembly.Location, typeof(DefaultDatabaseTests).FullName));
                psi.UseShellExecute = false;
                psi.RedirectStandardOutput = true;
                psi.EnvironmentVariables["HOME"] = home;
                psi.EnvironmentVariables["ALRATO_TEST_HOME"] = home;
                try
                {
                    using (Process process = Process.Start(psi))
                    {
                        bool exited = process.WaitForExit(240000);
                        if (!exited)
                            process.Kill();
                        Assert.True(exited && process.ExitCode == 0, process.StandardOutput.ReadToEnd());
                    }
                }
                finally
                {
                    Directory.Delete(home, true);
                }
                return;
            }

            string located = null;
            Action<Form> step = delegate(Form form)
            {
                var window = form as IControlFormView;
                var select = window == null ? null : window.Control as ISelectDatabaseView;
                var wizard = window == null ? null : window.Control as IWizardView;
                if (select != null)
                {
                    located = select.IsLocatingDatabase ? select.LocatePath : string.Empty;
                    select.Controller.OnOk();
                }
                else if (wizard != null && wizard.Controller is RegisterCompanyProfileController)
                    wizard.Controller.OnCancelClicked();
            };
            var run = new ProgramRun();
            bool ended = run.Run(step, TimeSpan.FromMinutes(3));

            string database = Path.Combine(home, "Invoicing", "Invoicing.ffen");
            Assert.True(ended && located == string.Empty, "messages: " + string.Join(", ", run.MessageBoxes));
            Assert.True(File.Exists(database), string.Join(", ", Directory.GetFiles(Path.Combine(home, "Invoicing"))));
            Assert.Equal(database, new ShellShortcut(BootStrapper.DatabaseLinkPath).Path);

            // Without the link, the next start offers the default database to open, and OK opens it.
            File.Delete(BootStrapper.DatabaseLinkPath);
            run = new ProgramRun();
            ended = run.Run(step, TimeSpan.FromMinutes(1));
            Assert.True(ended, "messages: " + string.Join(", ", run.MessageBoxes));
            Assert.Equal(Path.Combine(home, "Invoicing", "Invoicing"), located);
            Assert.Equal(database, new ShellShortcut(BootStrapper.DatabaseLinkPath).Path);
        }
    }
}
