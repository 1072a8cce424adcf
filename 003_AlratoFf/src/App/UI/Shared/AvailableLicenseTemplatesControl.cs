/*
 * Lists licence templates one per line in the shared choice list. LoadTemplates replaces the lines
 * and selects the first one, and SelectedLicenseTemplate returns the chosen template, or null when
 * there is none.
 */
using System.Collections.Generic;
using Alrato.Common.CommonService;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Shared;

namespace Alrato.Ff.App.UI.Shared
{
    /// <summary>
    /// The licences the online service offers the company, with their prices, to choose one.
    /// </summary>
    public class AvailableLicenseTemplatesControl : AvailableChoicesControlBase<LicenseTemplateData>, IAvailableLicenseTemplatesView
    {
        public AvailableLicenseTemplatesControl()
        {
            this.Name = "AvailableLicenseTemplatesControl";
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
            LoadItems(templates);
        }

        /// <summary>
        /// Null when nothing is selected, for example after an empty or null list.
        /// </summary>
        public LicenseTemplateData SelectedLicenseTemplate
        {
            get { return SelectedItem; }
        }

        /// <summary>
        /// Trial decides the first words. The date uses the current culture's short pattern, and
        /// the price has two decimals with group separators. For example, under an English culture
        /// a trial with Id 5 and price 1234.5 gives "Trial licence 5: valid until &lt;short
        /// date&gt;, 1,234.50".
        /// </summary>
        protected override string Format(LicenseTemplateData template)
        {
            return string.Format("{0} {1}: valid until {2:d}, {3:N2}", template.Trial ? "Trial licence" : "Licence",
                template.Id, template.ValidUntilCalculated, template.Price);
        }
    }
}
