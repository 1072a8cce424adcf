/*
 * Lists the accounts a QueryNavigator holds in a list box, each shown by its Email property, and
 * hands the user's pick back to that navigator as its selected object. Nothing is listed until
 * SetQueryNavigator is called. Until then, selection changes are ignored. The base class makes the
 * UserAccountsController through CreateController.
 */
using System.Drawing;
using System.Windows.Forms;
using Alrato.Data.Query;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.UI.Shared
{
    /// <summary>
    /// The online accounts known on this computer, by e-mail address; the chosen one is the
    /// navigator's selected object.
    /// </summary>
    public class UserAccountsControl : ControlBase, IUserAccountsView
    {
        private ListBox list;
        private QueryNavigator queryNavigator;

        public UserAccountsControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new UserAccountsController(this);
        }

        public new UserAccountsController Controller
        {
            get { return (UserAccountsController) base.Controller; }
        }

        #endregion

        /// <summary>
        /// Stores the navigator before refilling the list so that the selection events raised here
        /// already reach it. Items are copied in order, from index 0 to Count - 1, inside
        /// BeginUpdate/EndUpdate. When there is at least one item, the first is selected, which
        /// makes it the navigator's selected object. An empty navigator leaves nothing selected.
        /// </summary>
        public void SetQueryNavigator(QueryNavigator queryNavigator)
        {
            this.queryNavigator = queryNavigator;
            list.BeginUpdate();
            list.Items.Clear();
            for (int i = 0; i < queryNavigator.Count; i++)
                list.Items.Add(queryNavigator[i]);
            list.EndUpdate();
            if (list.Items.Count > 0)
                list.SelectedIndex = 0;
        }

        private void list_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // The as-cast gives null for no selection or an item that is not an FsAccount, so the
            // navigator then has no selected object.
            if (queryNavigator != null)
                queryNavigator.SelectedObject = list.SelectedItem as FsAccount;
        }

        private void InitializeComponent()
        {
            this.list = new ListBox();
            this.SuspendLayout();
            this.list.Dock = DockStyle.Fill;
            this.list.IntegralHeight = false;
            this.list.DisplayMember = "Email";
            this.list.Name = "list";
            this.list.SelectedIndexChanged += new System.EventHandler(this.list_SelectedIndexChanged);
            this.Controls.Add(this.list);
            this.Size = new Size(300, 150);
            this.Name = "UserAccountsControl";
            this.ResumeLayout(false);
        }
    }
}
