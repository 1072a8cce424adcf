/*
 * Asks for the date and the reminder terms of new reminders. The controller fills the terms
 * through LoadTerms, with its default preselected, and reads Date and Terms back. OK and Cancel do
 * nothing themselves; they only call the controller's OnOk and OnCancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Alrato.Data.Entities;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Journal;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Localization;

namespace Alrato.Ff.App.UI.Journal
{
    /// <summary>
    /// The window that makes reminders of the selected account entries: their date and the reminder
    /// terms (the company's default chosen first); OK makes them.
    /// </summary>
    public class CreateRemindersControl : ControlBase, ICreateRemindersView
    {
        private TableLayoutPanel fields;
        private DateTimePicker date;
        private ComboBox terms;
        private FlowLayoutPanel buttons;
        private Button ok;
        private Button cancel;

        public CreateRemindersControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new CreateRemindersController(this);
        }

        public new CreateRemindersController Controller
        {
            get { return (CreateRemindersController) base.Controller; }
        }

        #endregion

        #region ICreateRemindersView

        public DateTime Date
        {
            // Only the date part is returned, so a picker holding a day at 14:30 yields that day
            // at midnight.
            get { return date.Value.Date; }
            set { date.Value = value; }
        }

        public ReminderTerms Terms
        {
            // Null while nothing is selected, for example when the default passed to LoadTerms was
            // not in the list.
            get { return (ReminderTerms) terms.SelectedItem; }
            set { terms.SelectedItem = value; }
        }

        public void LoadTerms(DataObjectCollection<ReminderTerms> reminderTerms, ReminderTerms defaultReminderTerms)
        {
            // The list is cleared first so that a second call replaces the entries instead of
            // appending duplicates.
            terms.Items.Clear();
            foreach (ReminderTerms item in reminderTerms)
                terms.Items.Add(item);
            // The default is matched against the added items; if it is null or missing, nothing is
            // selected, because the clear above already removed the old selection.
            terms.SelectedItem = defaultReminderTerms;
        }

        #endregion

        /// <summary>
        /// The buttons panel flows right to left, so cancel, added first, sits at the right edge
        /// and OK sits to its left.
        /// </summary>
        private void InitializeComponent()
        {
            this.fields = CreateFieldTable();
            this.date = new DateTimePicker();
            this.terms = new ComboBox();
            this.buttons = new FlowLayoutPanel();
            this.ok = new Button();
            this.cancel = new Button();
            this.SuspendLayout();
            this.date.Name = "date";
            this.date.Format = DateTimePickerFormat.Short;
            this.terms.Name = "terms";
            this.terms.DropDownStyle = ComboBoxStyle.DropDownList;
            this.terms.DisplayMember = "Name";
            AddField(this.fields, Strings.ExportJournalDate, this.date);
            AddField(this.fields, Strings.Reminder, this.terms);
            this.ok.Name = "ok";
            this.ok.Text = "OK";
            this.ok.Click += (s, e) => Controller.OnOk();
            this.cancel.Name = "cancel";
            this.cancel.Text = "Cancel";
            this.cancel.Click += (s, e) => Controller.OnCancel();
            this.buttons.Name = "buttons";
            this.buttons.Dock = DockStyle.Bottom;
            this.buttons.AutoSize = true;
            this.buttons.FlowDirection = FlowDirection.RightToLeft;
            this.buttons.Controls.Add(this.cancel);
            this.buttons.Controls.Add(this.ok);
            this.Controls.Add(this.fields);
            this.Controls.Add(this.buttons);
            this.Name = "CreateRemindersControl";
            this.Size = new Size(340, 140);
            this.ResumeLayout(false);
        }
    }
}
