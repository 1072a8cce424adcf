/*
 * Binds the generic terms list to reminder terms. Tool clicks, selection changes and double clicks
 * from the base list go to the reminder terms controller, and the controller's LoadList and
 * SelectReminderTerms calls go to the base's LoadTerms and SelectTerms.
 */
using Alrato.Data.Entities;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.UI.Shared
{
    /// <summary>
    /// The company's reminder terms by name, with New and Delete.
    /// </summary>
    public class ReminderTermsListControl : TermsListControlBase<ReminderTerms>, IReminderTermsListView
    {
        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new ReminderTermsListController(this);
        }

        public new ReminderTermsListController Controller
        {
            get { return (ReminderTermsListController) base.Controller; }
        }

        protected override void OnToolClick(string key)
        {
            Controller.OnToolClick(key);
        }

        /// <summary>
        /// Receives null when the selection is cleared, because the base passes list.SelectedItem
        /// as T.
        /// </summary>
        protected override void OnActivate(ReminderTerms terms)
        {
            Controller.OnActivate(terms);
        }

        protected override void OnDoubleClick(ReminderTerms terms)
        {
            Controller.OnDoubleClick(terms);
        }

        #endregion

        #region IReminderTermsListView

        public void LoadList(DataObjectCollection<ReminderTerms> collection)
        {
            LoadTerms(collection);
        }

        public void SelectReminderTerms(ReminderTerms reminderTerms)
        {
            SelectTerms(reminderTerms);
        }

        #endregion
    }
}
