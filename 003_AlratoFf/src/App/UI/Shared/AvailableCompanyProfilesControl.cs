using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Alrato.Common.CommonService;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Shared;

namespace Alrato.Ff.App.UI.Shared
{
    /// <summary>
    /// The company profiles the online service holds for an account, to choose one.
    /// </summary>
    public class AvailableCompanyProfilesControl : ControlBase, IAvailableCompanyProfilesView
    {
        private ListBox list;

        public AvailableCompanyProfilesControl()
        {
            InitializeComponent();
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
            list.BeginUpdate();
            list.Items.Clear();
            if (profiles != null)
                foreach (CompanyProfileData profile in profiles)
                    list.Items.Add(profile);
            list.EndUpdate();
            SelectFirst();
        }

        public CompanyProfileData SelectedCompanyProfile
        {
            get { return list.SelectedItem as CompanyProfileData; }
        }

        public void SelectFirst()
        {
            if (list.Items.Count > 0)
                list.SelectedIndex = 0;
        }

        private void list_Format(object sender, ListControlConvertEventArgs e)
        {
            var profile = (CompanyProfileData) e.ListItem;
            e.Value = string.Format("{0}  {1}, {2} {3}", profile.Number, profile.Name, profile.PostalCode, profile.City);
        }

        private void InitializeComponent()
        {
            this.list = new ListBox();
            this.SuspendLayout();
            this.list.Dock = DockStyle.Fill;
            this.list.IntegralHeight = false;
            this.list.FormattingEnabled = true;
            this.list.Format += new ListControlConvertEventHandler(this.list_Format);
            this.list.Name = "list";
            this.Controls.Add(this.list);
            this.Size = new Size(300, 150);
            this.Name = "AvailableCompanyProfilesControl";
            this.ResumeLayout(false);
        }
    }
}
