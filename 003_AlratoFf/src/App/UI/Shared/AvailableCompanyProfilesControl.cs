/*
 * Lists company profiles one per line in the choice list of AvailableChoicesControlBase.
 * LoadCompanyProfiles replaces the lines and selects the first one. SelectedCompanyProfile returns
 * the chosen profile, or null when the list is empty.
 */
using System.Collections.Generic;
using Alrato.Common.CommonService;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Shared;

namespace Alrato.Ff.App.UI.Shared
{
    /// <summary>
    /// The company profiles the online service holds for an account, to choose one.
    /// </summary>
    public class AvailableCompanyProfilesControl : AvailableChoicesControlBase<CompanyProfileData>, IAvailableCompanyProfilesView
    {
        public AvailableCompanyProfilesControl()
        {
            this.Name = "AvailableCompanyProfilesControl";
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new AvailableCompanyProfilesController(this);
        }

        public new AvailableCompanyProfilesController Controller
        {
            get { return (AvailableCompanyProfilesController) base.Controller; }
        }

        #endregion

        public void LoadCompanyProfiles(IList<CompanyProfileData> profiles)
        {
            LoadItems(profiles);
        }

        /// <summary>
        /// Null when nothing is selected, for example after loading an empty or null list.
        /// </summary>
        public CompanyProfileData SelectedCompanyProfile
        {
            get { return SelectedItem; }
        }

        /// <summary>
        /// Number, two spaces, name, then postal code and city. For example, 12, "Shop", "1000" and
        /// "Town" give "12  Shop, 1000 Town".
        /// </summary>
        protected override string Format(CompanyProfileData profile)
        {
            return string.Format("{0}  {1}, {2} {3}", profile.Number, profile.Name, profile.PostalCode, profile.City);
        }
    }
}
