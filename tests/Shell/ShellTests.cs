/*
 * Two tests run the whole program through ProgramRun on a new database path. ProgramRun calls the
 * step for every visible program window on each 200 ms tick, so the step is called again and again
 * for the same window. It must find out which window it has and act only on the ones it knows.
 * Each step first answers the database dialog by creating the database, then either finishes the
 * company registration wizard and reads the main window, or cancels the wizard. Afterwards each
 * test checks how the run ended and counts the company profiles stored in the run's database.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Registration;
using Alrato.Ff.App.UI.Registration;
using Alrato.Tests.Online;
using Xunit;

namespace Alrato.Tests.Shell
{
    /// <summary>
    /// The program starts on a new database, registers the company on the first run and opens
    /// the main window.
    /// </summary>
    [Collection("Online")]
    public class ShellTests
    {
        /// <summary>
        /// ProgramRun waits for this time plus 30 seconds. Run returns false when the program has
        /// not ended by then.
        /// </summary>
        static readonly TimeSpan Timeout = TimeSpan.FromMinutes(4);

        /// <summary>
        /// The step for the database dialog: create the database at path (without its extension, as the
        /// dialog takes it).
        /// </summary>
        static bool CreateDatabase(Form form, string path)
        {
            // Returns false for any window that does not host the database dialog, so the caller
            // goes on to its other cases.
            var window = form as IControlFormView;
            var view = window == null ? null : window.Control as ISelectDatabaseView;
            if (view == null)
                return false;
            // The dialog takes the path without its extension; for example, a path ending in
            // New.ffen becomes the same folder plus New.
            view.CreatePath = Path.Combine(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path));
            // A failed assert inside the step is caught by ProgramRun, which stops the run and
            // throws it again from Run.
            Assert.False(view.IsLocatingDatabase);
            view.Controller.OnOk();
            return true;
        }

        /// <summary>
        /// Null for any window that is not a wizard, which lets callers test the result with "is"
        /// without a separate null check.
        /// </summary>
        static WizardController Wizard(Form form)
        {
            var window = form as IControlFormView;
            var wizard = window == null ? null : window.Control as IWizardView;
            return wizard == null ? null : wizard.Controller;
        }

        [Fact]
        public void FirstStartOnNewDatabaseRegistersCompanyAndOpensMainWindow()
        {
            string path = ProgramRun.NewDatabasePath();
            // The address is unique on every run, so no two runs log in with the same account.
            string email = "shell-" + Guid.NewGuid().ToString("N") + "@example.com";
            var run = new ProgramRun(path);
            string[] areas = null;
            string companyName = null, activeArea = null, warning = null;
            // The windows the step saw, in order, with times; used only in the failure message.
            var seen = new System.Collections.Generic.List<string>();

            bool ended = run.Run(delegate(Form form)
            {
                if (CreateDatabase(form, path))
                    return;
                WizardController wizard = Wizard(form);
                string what = wizard != null ? wizard.CurrentView.GetType().Name : form.GetType().Name;
                // Adds an entry only when the kind of window changes. Repeated ticks on the same
                // page add nothing; StartsWith is used because each entry ends with its time.
                if (seen.Count == 0 || !seen[seen.Count - 1].StartsWith(what))
                    seen.Add(what + " " + DateTime.Now.ToString("HH:mm:ss"));
                // Each tick advances the wizard by one page, which is known by its view type.
                // Returning afterwards keeps the main-window case below from running while the
                // wizard is open.
                if (wizard is RegisterCompanyProfileController)
                {
                    if (wizard.CurrentView is IRegisterCompanyProfileWelcomeView)
                        wizard.OnNextClicked();
                    else if (wizard.CurrentView is IUserAccountLoginView)
                    {
                        ((IUserAccountLoginView) wizard.CurrentView).Email = email;
                        wizard.OnNextClicked();
                    }
                    else if (wizard.CurrentView is RegisterCompanyProfileInfoControl)
                    {
                        var info = (RegisterCompanyProfileInfoControl) wizard.CurrentView;
                        info.CompanyName = "Shell Ltd";
                        info.Address1 = "1 High Street";
                        info.PostalCode = "AB1 2CD";
                        info.City = "London";
                        wizard.OnFinishClicked();
                    }
                    return;
                }
                var shell = form as IShellView;
                // The main window counts only once a profile exists and every other open window is
                // hidden, that is, after the wizard and the licence question have gone.
                if (shell != null && shell.Controller.Context.CompanyProfile != null
                    && Application.OpenForms.Cast<Form>().All(f => f == form || !f.Visible))
                {
                    // Back in the main window after the first run's wizard and licence question.
                    var navigation = form.Controls.OfType<ToolStrip>().Single(t => !(t is MenuStrip));
                    areas = navigation.Items.Cast<ToolStripItem>().Select(i => i.Text).ToArray();
                    // The cast assumes that every navigation item is a button.
                    activeArea = navigation.Items.Cast<ToolStripButton>().Single(b => b.Checked).Text;
                    companyName = shell.Controller.Context.CompanyProfile.Name;
                    warning = form.Controls.Find("warningLabel", true).Single().Text;
                    // Without this, closing the window would ask whether to exit, and the run
                    // would wait for an answer until the time ran out.
                    shell.Controller.AskForExit = false;
                    form.Close();
                }
            }, Timeout);

            Assert.True(ended, "The program did not end; windows: " + string.Join(", ", seen) + "; messages: " + string.Join(", ", run.MessageBoxes)
                + "; errors: " + string.Join(" | ", run.Errors));
            Assert.Equal(new[] { "Documents", "Journals", "Customers", "Products", "Statistics", "Settings" }, areas);
            Assert.Equal("Settings", activeArea);
            Assert.Equal("Shell Ltd", companyName);
            Assert.Contains("Shell Ltd", warning);
            // DataContext still points at the run's database, so the count reads what the wizard
            // stored.
            Assert.Equal(1, ProgramRun.CompanyProfileCount());
        }

        [Fact]
        public void CancelledFirstRunWizardEndsTheProgram()
        {
            string path = ProgramRun.NewDatabasePath();
            var run = new ProgramRun(path);
            bool wizardShown = false;

            bool ended = run.Run(delegate(Form form)
            {
                if (CreateDatabase(form, path))
                    return;
                WizardController wizard = Wizard(form);
                if (wizard is RegisterCompanyProfileController)
                {
                    wizardShown = true;
                    // Cancelling the first-run wizard must end the program without storing a
                    // profile.
                    wizard.OnCancelClicked();
                }
            }, Timeout);

            Assert.True(wizardShown);
            Assert.True(ended, "The program did not end.");
            // The shell object exists after the run, but it must not be visible.
            Assert.False(run.BootStrapper.Shell.Visible);
            Assert.Equal(0, ProgramRun.CompanyProfileCount());
        }
    }
}
