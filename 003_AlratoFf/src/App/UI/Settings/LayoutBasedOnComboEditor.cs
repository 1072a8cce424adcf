using System.Collections.Generic;
using Alrato.Ff.Core.Entities;
using Alrato.WinForms.Editors;

namespace Alrato.Ff.App.UI.Settings
{
    /// <summary>
    /// Picks the layout another layout is based on: every layout of the company profile except
    /// IgnoreRoot and the layouts based on it (directly or further down), which would make a
    /// circle. The first entry stands for no base layout.
    /// </summary>
    public class LayoutBasedOnComboEditor : WinfraComboEditor
    {
        /// <summary>
        /// One entry: the layout's name and the ID the combo editor binds (0 for none).
        /// </summary>
        private class Entry
        {
            public Entry(string name, long id)
            {
                Name = name;
                ID = id;
            }

            public string Name { get; private set; }
            public long ID { get; private set; }
        }

        public LayoutBasedOnComboEditor()
        {
            DisplayMember = "Name";
            ValueMember = "ID";
        }

        public CompanyProfile CompanyProfile { get; set; }

        public DocumentLayout IgnoreRoot { get; set; }

        public void Reload()
        {
            object value = Value;
            var entries = new List<Entry> { new Entry(string.Empty, 0L) };
            if (CompanyProfile != null)
            {
                foreach (DocumentLayout layout in Alrato.Ff.App.Logic.Shared.LayoutListController.GetLayouts(CompanyProfile,
                    DocumentLayoutTypes.InvoiceLayouts | DocumentLayoutTypes.CreditNoteLayouts | DocumentLayoutTypes.QuoteLayouts
                    | DocumentLayoutTypes.SalesOrderLayouts | DocumentLayoutTypes.DeliveryNoteLayouts
                    | DocumentLayoutTypes.ReminderLayouts | DocumentLayoutTypes.DocumentLayouts))
                {
                    if (!IsBasedOnRoot(layout))
                        entries.Add(new Entry(layout.Name, layout.ID));
                }
            }
            DataSource = entries;
            Value = value;
        }

        private bool IsBasedOnRoot(DocumentLayout layout)
        {
            for (DocumentLayout check = layout; check != null; check = check.BasedOn)
                if (check == IgnoreRoot)
                    return true;
            return false;
        }
    }
}
