using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Services;
using Alrato.WinForms;
using DataObjects.NET;

namespace Alrato.Ff.App.UI.Registration
{
    /// <summary>
    /// Chooses one of the countries of the database, by name (the United Kingdom first chosen).
    /// </summary>
    public class CountryComboBox : ComboBox
    {
        private Country country;

        public CountryComboBox()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            DisplayMember = "Name";
        }

        public Country Country
        {
            get { return SelectedItem as Country ?? country; }
            set
            {
                country = value;
                if (Items.Contains(value))
                    SelectedItem = value;
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (Items.Count > 0 || WinfraUserControl.Session == null)
                return;
            var countries = new List<Country>();
            Session session = WinfraUserControl.Session;
            Alrato.Data.Utils.ExecTransactionally(session, delegate
            {
                foreach (Country c in session.CreateQuery("Select Country").Execute())
                    countries.Add(c);
                if (countries.Count == 0)
                    countries.Add(session.GetService<LocalizationService>().UnitedKingdom);
                if (country == null)
                    country = session.GetService<LocalizationService>().UnitedKingdom;
                countries.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.CurrentCulture));
            });
            Items.AddRange(countries.ToArray());
            Country = country;
        }
    }
}
