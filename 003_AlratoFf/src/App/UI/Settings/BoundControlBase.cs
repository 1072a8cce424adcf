using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Alrato.WinForms.Editors;
using Alrato.Data;
using DataObjects.NET;

namespace Alrato.Ff.App.UI.Settings
{
    /// <summary>
    /// Base of the settings editors: their controls are bound to properties of the edited object
    /// through the binding manager, filled when the object is set and saved as soon as the user
    /// changes one of them (a text when it is left).
    /// </summary>
    public class BoundControlBase : ControlBase
    {
        private readonly List<Control> boundControls = new List<Control>();
        private readonly Dictionary<WinfraComboEditor, Func<IEnumerable>> choiceSources = new Dictionary<WinfraComboEditor, Func<IEnumerable>>();
        private readonly List<WinfraComboEditor> withNoneChoice = new List<WinfraComboEditor>();
        private int busy;

        /// <summary>
        /// Binds control to expression ("Name", "SalesDocumentOptions.PriceList") of the edited object.
        /// </summary>
        protected void Bind(Control control, string expression)
        {
            bm.SetBindingExpression(control, expression);
            boundControls.Add(control);
            if (control is WinfraComboEditor)
                ((WinfraComboEditor) control).ValueChanged += delegate { SaveChange(); };
            else if (control is WinfraNumericEditor)
                ((WinfraNumericEditor) control).ValueChanged += delegate { SaveChange(); };
            else if (control is WinfraCheckEditor)
                ((WinfraCheckEditor) control).CheckedChanged += delegate { SaveChange(); };
            else
                control.Validated += delegate { SaveChange(); };
        }

        /// <summary>
        /// Shows value (a persistent object or null) in the bound controls.
        /// </summary>
        protected void SetEditingObject(object value)
        {
            EditingObject = value;
        }

        protected override void OnEditingObjectChanged()
        {
            base.OnEditingObjectChanged();
            busy++;
            try
            {
                foreach (Control control in boundControls)
                    control.Enabled = EditingObject != null;
                if (EditingObject != null)
                    bm.Fill(this, EditingObject);
                else
                    foreach (Control control in boundControls)
                        Clear(control);
            }
            finally
            {
                busy--;
            }
        }

        /// <summary>
        /// Empties a bound control while no object is edited.
        /// </summary>
        private static void Clear(Control control)
        {
            if (control is WinfraComboEditor)
                ((WinfraComboEditor) control).Value = null;
            else if (control is WinfraNumericEditor)
                ((WinfraNumericEditor) control).Value = null;
            else if (control is WinfraCheckEditor)
                ((WinfraCheckEditor) control).Checked = false;
            else
                control.Text = string.Empty;
        }

        public override void OnSave(Control singleControl)
        {
            if (EditingObject != null)
                bm.Save(this);
        }

        /// <summary>
        /// Saves the edited object after a change by the user; also used when TemplateFunctionsBox inserts a function.
        /// </summary>
        internal void SaveChange()
        {
            if (busy > 0 || EditingObject == null)
                return;
            busy++;
            try
            {
                Save();
            }
            finally
            {
                busy--;
            }
        }

        /// <summary>
        /// Offers the objects that source gives in combo, again after every change of the data, so
        /// that objects added or renamed elsewhere can be chosen.
        /// </summary>
        protected void LoadChoices(WinfraComboEditor combo, Func<IEnumerable> source, bool withNone)
        {
            choiceSources[combo] = source;
            withNoneChoice.Remove(combo);
            if (withNone)
                withNoneChoice.Add(combo);
            LoadChoices(combo, source(), withNone);
        }

        protected override void DataObject_AfterChanges(BatchEventsArgs e)
        {
            base.DataObject_AfterChanges(e);
            if (choiceSources.Count == 0 || IsDisposed)
                return;
            Alrato.Data.Utils.ExecTransactionally(Session, delegate
            {
                foreach (KeyValuePair<WinfraComboEditor, Func<IEnumerable>> source in choiceSources)
                    LoadChoices(source.Key, source.Value(), withNoneChoice.Contains(source.Key));
            });
        }

        /// <summary>
        /// Offers the objects (by ID, shown by name) in combo, with an empty choice first when withNone;
        /// the chosen value stays.
        /// </summary>
        protected void LoadChoices(WinfraComboEditor combo, IEnumerable objects, bool withNone)
        {
            var choices = new List<Choice>();
            if (withNone)
                choices.Add(new Choice(0L, string.Empty));
            if (objects != null)
                foreach (DataObjects.NET.DataObject o in objects)
                    choices.Add(new Choice(o.ID, o.Type.Fields["Name"] != null ? Convert.ToString(o.GetProperty("Name")) : o.ToString()));
            LoadChoices(combo, choices);
        }

        /// <summary>
        /// Offers the values of an enumeration in combo, named by names.
        /// </summary>
        protected void LoadChoices(WinfraComboEditor combo, Array values, string[] names, bool withNone)
        {
            var choices = new List<Choice>();
            if (withNone)
                choices.Add(new Choice(null, string.Empty));
            for (int i = 0; i < values.Length; i++)
                choices.Add(new Choice(values.GetValue(i), names[i]));
            LoadChoices(combo, choices);
        }

        private void LoadChoices(WinfraComboEditor combo, List<Choice> choices)
        {
            busy++;
            try
            {
                object value = combo.Value;
                combo.DataSource = null;
                combo.DisplayMember = "Name";
                combo.ValueMember = "Value";
                combo.DataSource = choices;
                combo.Value = null;
                combo.Value = value;
            }
            finally
            {
                busy--;
            }
        }

        /// <summary>
        /// One entry of a combo: the value it stands for and the text shown.
        /// </summary>
        public class Choice
        {
            public Choice(object value, string name)
            {
                Value = value;
                Name = name;
            }

            public object Value { get; private set; }

            public string Name { get; private set; }
        }
    }
}
