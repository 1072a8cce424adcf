using System;
using System.Windows.Forms;
using DataObjects.NET;
using Alrato.Ff.App.Api;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.App.Logic.Journal;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Reporting;
using Alrato.Ff.Localization;
using Alrato.Ff.App.Logic.Properties;

namespace Alrato.Ff.App.Logic.Documents
{
    /// <summary>
    /// Reminder screen controller. Loading a reminder feeds its items grid and applies the
    /// reminder's currency format to both the screen and the grid, and only after that runs the
    /// base load. Reminders are not created directly: the create command only offers to open the
    /// account entries view, and selecting reminder terms stores a snapshot on the current
    /// reminder.
    /// </summary>
    public class ReminderController: DocumentController
    {
        public ReminderController(IReminderView view) : base(view)
        {
            view.SetDocumentLayoutType(DocumentLayoutTypes.ReminderLayouts);
        }

        public new IReminderView View
        {
            get { return (IReminderView) base.View; }
        }

        public override Type ObjectType
        {
            get { return typeof (Reminder); }
        }
        protected override void OnLoadObject(DataObjects.NET.DataObject obj)
        {
            Reminder reminder = (Reminder)obj;
            // The items grid is loaded even for null, which clears its query to ID 0.
            View.Items.LoadReminder(reminder);
            if (reminder != null)
            {
                Currency currency = reminder.Currency;
                // Applies the same currency format to the reminder view and its items grid so
                // their amounts format alike.
                View.SetCurrencyFormat(currency.FormatString, currency.EditMask);
                View.Items.View.SetCurrencyFormat(currency.FormatString, currency.EditMask);
            }
            // Runs after the items and formats are set.
            base.OnLoadObject(obj);
        }
        public override string NewObjectCaption
        {
            get
            {
                return Resources.NewReminderText;
            }
        }

        public override NumberSeriesType NumberSeriesUsage
        {
            get { return NumberSeriesType.Reminder; }
        }

        protected override Alrato.Ff.App.Api.ApplicationContext CurrentApplicationContext
        {
            get { return Alrato.Ff.App.Api.ApplicationContext.Reminder; }
        }

        /// <summary>
        /// Always returns null, so no reminder object is created here. Confirming the message only
        /// navigates to the account entries view.
        /// </summary>
        public override DataObjects.NET.DataObject CreateObject()
        {
            if (
                MessageBox.Show(View, Resources.CreateReminderText, Resources.CreateReminderCaption,
                                MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.OK)
            {
                ShellController.ShowAccountEntries();
            }

            return null;
        }

        public void ReminderTermsSelected(ReminderTerms terms)
        {
            // Ignored when the terms or the selected reminder is null; a snapshot of the terms is
            // stored.
            if (terms != null && SelectedObject != null)
                ((Reminder)SelectedObject).Terms = terms.GetSnapshot();
        }
    }
}
