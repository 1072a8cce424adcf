using System;
using System.Linq;
using System.Windows.Forms;
using Alrato.Ff.App.Api;
using ApplicationContext = Alrato.Ff.App.Api.ApplicationContext;

[assembly: RegisterPlugin(typeof(InvoiceNumberPlugin.InvoiceNumberPlugin))]

namespace InvoiceNumberPlugin
{
    /// <summary>
    /// An example plug-in: the action "Show invoice number" in the Actions menu of the invoice
    /// editor. Run, it reads the invoice shown in the editor from the invoice repository and shows
    /// its number and due date in a window of its own.
    /// </summary>
    public class InvoiceNumberPlugin : IPlugin
    {
        private static readonly Guid ActionId = new Guid("3B4C9DF2-648B-422F-9790-764F644F3B2A");

        private IApplication application;

        public void Initialize(IApplication application, Action<string> reportState)
        {
            this.application = application;
            IAction folder;
            application.Actions.TryGet(WellknownActionIds.ActionsMenu, out folder, false);
            IAction action = folder.Children.RegisterNew(ActionId);
            action.Caption = "Show invoice number";
            action.SupportedContext = ApplicationContext.Invoice;
            action.RunHandler = ShowNumber;
        }

        public void OnInitialized(Action<string> reportState)
        {
        }

        private void ShowNumber(IActionRunArguments arguments)
        {
            IInvoice current = arguments.SelectedObjects.OfType<IInvoice>().FirstOrDefault();
            if (current == null)
                return;
            string text = null;
            application.RunInTransaction(delegate
            {
                IInvoice invoice = application.Invoices[current.Number];
                text = "Invoice " + invoice.Number + ", due " + invoice.DateDue.ToShortDateString();
            });
            var window = new Form { Name = "InvoiceNumber", Text = "Invoice number", Width = 300, Height = 100 };
            window.Controls.Add(new Label { Name = "text", Text = text, Dock = DockStyle.Fill });
            window.Show();
        }
    }
}
