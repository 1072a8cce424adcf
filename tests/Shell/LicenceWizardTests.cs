/*
 * Opens the licence wizard from the warning bar's link in OutputWindow and plays the user in it.
 * OnWindow records the wizard's current page and, on the key page, enters a company name and a
 * made-up key. It presses Finish and waits for a new message box before pressing Cancel. The test
 * then checks the page reached, the refusal message and that only one window opened.
 */
using System.Linq;
using System.Windows.Forms;
using Alrato.Common.Exceptions;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Registration;
using Alrato.Ff.Core.Entities;
using Alrato.Tests.Shared;
using Alrato.Tests.Support;
using Xunit;

namespace Alrato.Tests.Shell
{
    /// <summary>
    /// The warning bar's "Register a licence key" opens the licence wizard on its key page, where
    /// a made-up key is refused with the program's message.
    /// </summary>
    public class LicenceWizardTests
    {
        [Fact]
        public void RegisterALicenceKeyOpensTheKeyPageAndRefusesAMadeUpKey()
        {
            using (var db = new FfDatabase())
            {
                CompanyProfile profile = db.CreateCompanyProfile("Key Ltd");
                using (var window = new OutputWindow(db))
                {
                    // Gives the shell's context this profile, so the link acts on it.
                    window.Shell.Controller.Context.CompanyProfile = profile;
                    IControlView page = null;
                    window.OnWindow = delegate(Control control)
                    {
                        var wizard = control as IWizardView;
                        if (wizard == null)
                            return;
                        page = wizard.Controller.CurrentView;
                        var keyPage = page as IRegisterOfflineLicenseView;
                        if (keyPage != null)
                        {
                            // Counting the boxes first lets the wait below end on the refusal box,
                            // not on one already shown.
                            int boxes = window.MessageBoxes.Count;
                            keyPage.CompanyName = "Key Ltd";
                            keyPage.LicenseKey = "ABCDE-FGHIJ-KLMNO-PQRST";
                            OutputWindow.Press(control, "Finish");
                            OutputWindow.WaitFor(() => window.MessageBoxes.Count > boxes, 20);
                        }
                        // Cancel is pressed on any wizard window, so the wizard closes whether or
                        // not it reached the key page.
                        OutputWindow.Press(control, "Cancel");
                    };
                    window.Shell.Controller.OnInfoLabelLinkClicked("BuyLicenseOffline");

                    Assert.IsAssignableFrom<IRegisterOfflineLicenseView>(page);
                    // OutputWindow records each box as its title, ": " and its text, so the last
                    // box must end with the exception's message.
                    Assert.EndsWith(": " + new InvalidLicenseKeyException().Message, window.MessageBoxes.Last());
                    Assert.Single(window.Windows);
                }
            }
        }
    }
}
