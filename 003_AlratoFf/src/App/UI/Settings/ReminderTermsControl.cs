/*
 * Lays out the reminder terms page, a list docked left beside an editor, and hands each child's
 * controller to the page's ReminderTermsController through List and Editor.
 */
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Settings;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.App.UI.Shared;

namespace Alrato.Ff.App.UI.Settings
{
    /// <summary>
    /// The reminder terms page: the list on the left, the editor of the chosen terms on the right.
    /// </summary>
    public class ReminderTermsControl : ControlBase, IReminderTermsView
    {
        private Splitter splitter;
        private ReminderTermsListControl reminderTermsListControl1;
        private EditReminderTermsControl editReminderTermsControl1;

        public ReminderTermsControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new ReminderTermsController(this);
        }

        public new ReminderTermsController Controller
        {
            get { return (ReminderTermsController) base.Controller; }
        }

        #endregion

        #region IReminderTermsView

        public ReminderTermsListController List
        {
            get { return reminderTermsListControl1.Controller; }
        }

        public EditReminderTermsController Editor
        {
            get { return editReminderTermsControl1.Controller; }
        }

        #endregion

        /// <summary>
        /// The Fill editor is added first and the list last because WinForms docks the last-added
        /// control first: the list takes 220 pixels at the left, the splitter sits beside it, and
        /// the editor fills the rest.
        /// </summary>
        private void InitializeComponent()
        {
            this.splitter = new Splitter();
            this.reminderTermsListControl1 = new ReminderTermsListControl();
            this.editReminderTermsControl1 = new EditReminderTermsControl();
            this.SuspendLayout();
            this.reminderTermsListControl1.Name = "reminderTermsList";
            this.reminderTermsListControl1.Dock = DockStyle.Left;
            this.reminderTermsListControl1.Width = 220;
            this.splitter.Dock = DockStyle.Left;
            this.editReminderTermsControl1.Name = "editReminderTerms";
            this.editReminderTermsControl1.Dock = DockStyle.Fill;
            this.Controls.Add(this.editReminderTermsControl1);
            this.Controls.Add(this.splitter);
            this.Controls.Add(this.reminderTermsListControl1);
            this.Size = new System.Drawing.Size(680, 340);
            this.ResumeLayout(false);
        }
    }
}
