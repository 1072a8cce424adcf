using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Alrato.Common.CommonService;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Shared;

namespace Alrato.Ff.App.UI.Shared
{
    /// <summary>
    /// The licences the online service offers the company, with their prices, to choose one.
    /// </summary>
    public class AvailableLicenseTemplatesControl : ControlBase, IAvailableLicenseTemplatesView
    {
        private ListBox list;

        public AvailableLicenseTemplatesControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new AvailableLicenseTemplatesController(this);
        }

        public new AvailableLicenseTemplatesController Controller
        {
            get { return (AvailableLicenseTemplatesController) base.Controller; }
        }

        #endregion

        public void LoadTemplates(IList<LicenseTemplateData> templates)
        {
            list.BeginUpdate();
            list.Items.Clear();
            if (templates != null)
                foreach (LicenseTemplateData template in templates)
                    list.Items.Add(template);
            list.EndUpdate();
            SelectFirst();
        }

        public LicenseTemplateData SelectedLicenseTemplate
        {
            get { return list.SelectedItem as LicenseTemplateData; }
        }

        public void SelectFirst()
        {
            if (list.Items.Count > 0)
                list.SelectedIndex = 0;
        }

        private void list_Format(object sender, ListControlConvertEventArgs e)
        {
            var template = (LicenseTemplateData) e.ListItem;
            e.Value = string.Format("{0} {1}: valid until {2:d}, {3:N2}", template.Trial ? "Trial licence" : "Licence",
                template.Id, template.ValidUntilCalculated, template.Price);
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
            this.Name = "AvailableLicenseTemplatesControl";
            this.ResumeLayout(false);
        }
    }
}
