/*
 * Shows the e-mail addresses in a ListEditor with a name column and an address column, and leaves
 * creating addresses and running changes to the controller.
 */
using System.Drawing;
using System.Windows.Forms;
using Alrato.Data.Entities;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.UI.General
{
    /// <summary>
    /// The e-mail addresses (name and address) of a company or a customer.
    /// </summary>
    public class EmailAddressesControl : ControlBase, IEmailAddressesView
    {
        private ListEditor list;

        public EmailAddressesControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new EmailAddressesController(this);
        }

        public new EmailAddressesController Controller
        {
            get { return (EmailAddressesController) base.Controller; }
        }

        #endregion

        public void LoadEmailAddresses(DataObjectCollection<EmailAddress> collection)
        {
            // The list is kept and rows are read from it, so a null collection clears the list and
            // disables the editor.
            list.Load(collection);
        }

        private void InitializeComponent()
        {
            this.list = new ListEditor();
            this.SuspendLayout();
            this.list.Dock = DockStyle.Fill;
            this.list.AddColumn("Name", "Name");
            this.list.AddColumn("E-mail address", "Address");
            this.list.CreateNew = () => Controller.CreateNew();
            this.list.Write = change => Controller.TryExecTransactionally(() => change());
            this.Controls.Add(this.list);
            this.Size = new Size(400, 150);
            this.Name = "EmailAddressesControl";
            this.ResumeLayout(false);
        }
    }
}
