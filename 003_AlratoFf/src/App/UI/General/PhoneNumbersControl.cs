/*
 * Shows the phone numbers (name and number) of a company or customer in a two-column ListEditor.
 * The controller supplies the collection through LoadPhoneNumbers, creates new entries, and runs
 * each edit from the editor through its TryExecTransactionally.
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
    /// The phone numbers (name and number) of a company or a customer.
    /// </summary>
    public class PhoneNumbersControl : ControlBase, IPhoneNumbersView
    {
        private ListEditor list;

        public PhoneNumbersControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new PhoneNumbersController(this);
        }

        public new PhoneNumbersController Controller
        {
            get { return (PhoneNumbersController) base.Controller; }
        }

        #endregion

        public void LoadPhoneNumbers(DataObjectCollection<PhoneNumber> collection)
        {
            list.Load(collection);
        }

        /// <summary>
        /// The two lambdas read Controller only when the editor calls them, not while the control
        /// is being constructed, so the controller is first needed when the user adds or changes a
        /// row.
        /// </summary>
        private void InitializeComponent()
        {
            this.list = new ListEditor();
            this.SuspendLayout();
            this.list.Dock = DockStyle.Fill;
            this.list.AddColumn("Name", "Name");
            this.list.AddColumn("Number", "Number");
            this.list.CreateNew = () => Controller.CreateNew();
            this.list.Write = change => Controller.TryExecTransactionally(() => change());
            this.Controls.Add(this.list);
            this.Size = new Size(400, 150);
            this.Name = "PhoneNumbersControl";
            this.ResumeLayout(false);
        }
    }
}
