/*
 * Shows the six text fields of one bank account, each bound to the property of the same meaning on
 * the object given to SetDataBinding.
 */
using System.Drawing;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.App.UI.Settings;
using Alrato.Ff.Core.Entities;
using Alrato.WinForms.Editors;

namespace Alrato.Ff.App.UI.General
{
    /// <summary>
    /// The fields of one bank account, saved as they are changed.
    /// </summary>
    public class BankAccountControl : BoundControlBase, IBankAccountView
    {
        private WinfraTextEditor accountHolder;
        private WinfraTextEditor bankName;
        private WinfraTextEditor bankCode;
        private WinfraTextEditor accountNumber;
        private WinfraTextEditor iban;
        private WinfraTextEditor bic;

        public BankAccountControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new BankAccountController(this);
        }

        public new BankAccountController Controller
        {
            get { return (BankAccountController) base.Controller; }
        }

        #endregion

        public void SetDataBinding(BankAccount bankAccount)
        {
            // The bindings set up in InitializeComponent read from and write to whatever object is
            // passed here.
            SetEditingObject(bankAccount);
        }

        private void InitializeComponent()
        {
            this.accountHolder = new WinfraTextEditor();
            this.bankName = new WinfraTextEditor();
            this.bankCode = new WinfraTextEditor();
            this.accountNumber = new WinfraTextEditor();
            this.iban = new WinfraTextEditor();
            this.bic = new WinfraTextEditor();
            var table = CreateFieldTable();
            this.SuspendLayout();
            AddField(table, "Account holder", this.accountHolder);
            AddField(table, "Bank", this.bankName);
            AddField(table, "Bank code", this.bankCode);
            AddField(table, "Account number", this.accountNumber);
            AddField(table, "IBAN", this.iban);
            AddField(table, "BIC", this.bic);
            Bind(this.accountHolder, "AccountHolder");
            Bind(this.bankName, "BankName");
            Bind(this.bankCode, "BankCode");
            Bind(this.accountNumber, "AccountNumber");
            Bind(this.iban, "IBAN");
            Bind(this.bic, "BIC");
            this.Controls.Add(table);
            this.Size = new Size(400, 200);
            this.Name = "BankAccountControl";
            this.ResumeLayout(false);
        }
    }
}
