/*
 * Shows a company's number and its current licence in three read-only labels. The profile passed
 * to SetDataBinding is kept in a field, and ShowLicense reads it again each time the control
 * becomes visible. The reads run inside the controller's TryExecTransactionally.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Settings;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.UI.Settings
{
    /// <summary>
    /// The licence of the company (read only): company number, the current licence and when it ends.
    /// </summary>
    public class LicenseInformationControl : ControlBase, ILicenseInformationView
    {
        private Label number;
        private Label license;
        private Label expires;
        /// <summary>
        /// Kept so the labels can be filled again when the page is shown again.
        /// </summary>
        private CompanyProfile companyProfile;

        public LicenseInformationControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new LicenseInformationController(this);
        }

        public new LicenseInformationController Controller
        {
            get { return (LicenseInformationController) base.Controller; }
        }

        #endregion

        public void SetDataBinding(CompanyProfile companyProfile)
        {
            this.companyProfile = companyProfile;
            ShowLicense();
        }

        /// <summary>
        /// The licence may have changed (licence wizard, online update) while the page was hidden.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // Does nothing until a profile has been set; a page that is being hidden is not
            // refreshed.
            if (Visible && companyProfile != null)
                ShowLicense();
        }

        private void ShowLicense()
        {
            // A null profile empties all three labels without going through the controller.
            if (companyProfile == null)
            {
                number.Text = license.Text = expires.Text = string.Empty;
                return;
            }
            Controller.TryExecTransactionally(delegate
            {
                License current = companyProfile.CurrentLicense;
                number.Text = companyProfile.Number.ToString();
                // With no current licence, the company number is still shown and the expiry is
                // left blank.
                if (current == null)
                {
                    license.Text = "No valid licence";
                    expires.Text = string.Empty;
                }
                else
                {
                    // The text is "Trial licence" or "Licence", then the valid-from and valid-to
                    // dates in short date format, joined by " - ".
                    license.Text = (current.Trial ? "Trial licence" : "Licence") + string.Format(" {0:d} - {1:d}", current.ValidFrom, current.ValidTo);
                    // The expiry comes from the profile's LicenseExpires, not from the current
                    // licence's ValidTo.
                    expires.Text = string.Format("{0:d}", companyProfile.LicenseExpires);
                }
            });
        }

        private void InitializeComponent()
        {
            this.number = new Label();
            this.license = new Label();
            this.expires = new Label();
            var table = CreateFieldTable();
            this.SuspendLayout();
            this.number.AutoSize = true;
            this.license.AutoSize = true;
            this.expires.AutoSize = true;
            AddField(table, "Company number", this.number);
            AddField(table, "Licence", this.license);
            AddField(table, "Expires", this.expires);
            this.Controls.Add(table);
            this.Size = new Size(400, 100);
            this.Name = "LicenseInformationControl";
            this.ResumeLayout(false);
        }
    }
}
