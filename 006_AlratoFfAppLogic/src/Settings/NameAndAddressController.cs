/*
 * Shows a company profile's name and address in a view and switches the view between read-only and
 * editing, sending edits to the online service. LoadCompanyProfile must run first, because it
 * stores the profile in the current field that OnChange, OnCancel and UpdateEditingState later
 * read. Each OnChange call flips isEditing. Entering edit mode only unlocks the view, while
 * leaving it submits the view's five fields. OnChange and OnCancel both end by setting the view's
 * editing state and copying the stored profile's values back into it.
 */
namespace Alrato.Ff.App.Logic.Settings
{
    using System.Windows.Forms;

    using Alrato.Ff.Core.Services;
    using Alrato.Ff.App.Logic.Properties;
    using Entities=Alrato.Ff.Core.Entities;
    /// <summary>
    /// Summary description for NameAndAddressController.
    /// </summary>
    public class NameAndAddressController : ControlControllerBase
    {
        public NameAndAddressController(INameAndAddressView view)
            : base(view)
        {
        }

        public INameAndAddressView View
        {
            get
            {
                return (INameAndAddressView)base.View;
            }
        }

        #region Public methods

        public void LoadCompanyProfile(Entities.CompanyProfile companyProfile)
        {
            // The stored profile is the one OnChange later submits changes against and
            // UpdateEditingState reloads from.
            current = companyProfile;
            View.Company = current.Name;
            View.Address1 = current.Address.Address1;
            View.Address2 = current.Address.Address2;
            View.PostalCode = current.Address.PostalCode;
            View.City = current.Address.City;
        }
        #endregion
        #region Private methods
        private Entities.CompanyProfile current;

        #endregion
    
        #region Event handling
    
        private bool isEditing;

        public void OnChange()
        {
            // A call while editing acts as the commit. A call while not editing only turns editing
            // on, so two calls make one full edit round.
            if (isEditing)
            {
                bool needsVerification;
                // The profile and the view's current company, address, postal code and city go to
                // the service, which reports through the out flag whether the change needs
                // verification.
                OnlineService.RequestCompanyAddressChange(current,
                    View.Company, View.Address1, View.Address2,View.PostalCode, View.City,
                    out needsVerification);
                // The information box appears only when verification is needed and uses the
                // hosting form's title as its caption.
                if (needsVerification)
                    MessageBox.Show((IWin32Window)View, Resources.NameAndAddressChangeNeedsVerification,
                        FormController.View.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                isEditing = false;
            }
            else
                isEditing = true;
            UpdateEditingState();
        }

        private void UpdateEditingState()
        {
            View.SetEditing(isEditing);
            // Reloading after each toggle overwrites the view's fields with the stored profile's
            // values, so text typed before a cancel does not stay on screen.
            LoadCompanyProfile(current);
        }

        public void OnCancel()
        {
            // Cancel always leaves edit mode and never calls the online service.
            isEditing = false;
            UpdateEditingState();
        }
       
        #endregion
    }
}
