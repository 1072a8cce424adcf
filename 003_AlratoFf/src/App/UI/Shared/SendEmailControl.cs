/*
 * Exposes the fields of an e-mail that carries a document's PDF as properties, which the
 * controller sets to fill the window and reads when OK is clicked. Sender and recipient are combo
 * boxes filled from address lists that also accept typed text. Subject and body arrive as
 * formatted text and are shown as plain text, and the body is encoded back to markup when it is
 * read. Cancel only notifies the controller.
 */
using System.Drawing;
using System.Windows.Forms;
using Alrato.Data.Entities;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Reporting;
using Alrato.Ff.Localization;
using Infragistics.Win.FormattedLinkLabel;

namespace Alrato.Ff.App.UI.Shared
{
    /// <summary>
    /// The window that sends a document's PDF by e-mail through the vendor's server: sender and
    /// recipient (picked from the company's and the customer's addresses, or typed), subject, body
    /// and the receipt options; OK and Cancel go to the controller.
    /// </summary>
    public class SendEmailControl : ControlBase, ISendEmailView
    {
        private TableLayoutPanel fields;
        private ComboBox sender;
        private ComboBox receipient;
        private TextBox subject;
        private TextBox body;
        private CheckBox requestReadReceipt;
        private CheckBox requestDeliveryNotifications;
        private CheckBox sendBlindCopyToSender;
        private FlowLayoutPanel buttons;
        private Button ok;
        private Button cancel;

        public SendEmailControl()
        {
            InitializeComponent();
        }

        #region Controller

        protected override ControlControllerBase CreateController()
        {
            return new SendEmailController(this);
        }

        public new SendEmailController Controller
        {
            get { return (SendEmailController) base.Controller; }
        }

        #endregion

        #region ISendEmailView

        public string Sender
        {
            // Trimmed on read, so spaces typed around an address never reach the controller; the
            // setter stores the value unchanged.
            get { return sender.Text.Trim(); }
            set { sender.Text = value; }
        }

        public string Receipient
        {
            get { return receipient.Text.Trim(); }
            set { receipient.Text = value; }
        }

        public string Subject
        {
            get { return subject.Text; }
            // Formatted text is turned into plain text for the box, and null becomes empty; the
            // getter returns the box text as is.
            set { subject.Text = value == null ? string.Empty : ToPlainText(value); }
        }

        /// <summary>
        /// The body as formatted text (markup); the user edits it as plain text with line breaks.
        /// </summary>
        public string Body
        {
            // The plain text in the box goes through ReportingUtils.HtmlEncode before the
            // controller gets it as markup.
            get { return ReportingUtils.HtmlEncode(body.Text); }
            set { body.Text = value == null ? string.Empty : ToPlainText(value); }
        }

        public bool RequestReadReceipt
        {
            get { return requestReadReceipt.Checked; }
            set { requestReadReceipt.Checked = value; }
        }

        public bool RequestDeliveryNotifications
        {
            get { return requestDeliveryNotifications.Checked; }
            set { requestDeliveryNotifications.Checked = value; }
        }

        public bool SendBlindCopyToSender
        {
            get { return sendBlindCopyToSender.Checked; }
            set { sendBlindCopyToSender.Checked = value; }
        }

        public void LoadSenderAddresses(DataObjectCollection<EmailAddress> emailAddresses)
        {
            LoadAddresses(sender, emailAddresses);
        }

        public void LoadReceipientAddresses(DataObjectCollection<EmailAddress> emailAddresses)
        {
            LoadAddresses(receipient, emailAddresses);
        }

        #endregion

        /// <summary>
        /// Clears the box, then adds each address that is neither null nor empty, in collection
        /// order. The text becomes the first address, or empty when there is none, so a value set
        /// through Sender or Receipient before this call is overwritten.
        /// </summary>
        private static void LoadAddresses(ComboBox box, DataObjectCollection<EmailAddress> emailAddresses)
        {
            box.Items.Clear();
            foreach (EmailAddress address in emailAddresses)
                if (!string.IsNullOrEmpty(address.Address))
                    box.Items.Add(address.Address);
            box.Text = box.Items.Count > 0 ? (string) box.Items[0] : string.Empty;
        }

        /// <summary>
        /// Uses the Infragistics parser with the value type that admits either formatted or plain
        /// text, and returns the parsed value's text.
        /// </summary>
        private static string ToPlainText(string formattedText)
        {
            System.Exception exception;
            return ParsedFormattedTextValue.Parse(formattedText, ParsedFormattedTextValue.ValueType.FormattedTextOrPlainText, out exception).GetText(true);
        }

        /// <summary>
        /// AcceptsReturn lets Enter start a new line in the message. The check boxes take fields
        /// with no label, and the field table fills the space above the buttons.
        /// </summary>
        private void InitializeComponent()
        {
            this.fields = CreateFieldTable();
            this.sender = new ComboBox();
            this.receipient = new ComboBox();
            this.subject = new TextBox();
            this.body = new TextBox();
            this.requestReadReceipt = new CheckBox();
            this.requestDeliveryNotifications = new CheckBox();
            this.sendBlindCopyToSender = new CheckBox();
            this.buttons = new FlowLayoutPanel();
            this.ok = new Button();
            this.cancel = new Button();
            this.SuspendLayout();
            this.fields.Dock = DockStyle.Fill;
            this.fields.AutoSize = false;
            this.sender.Name = "sender";
            this.receipient.Name = "receipient";
            this.subject.Name = "subject";
            this.body.Name = "body";
            this.body.Multiline = true;
            this.body.AcceptsReturn = true;
            this.body.ScrollBars = ScrollBars.Vertical;
            this.body.Height = 180;
            this.requestReadReceipt.Name = "requestReadReceipt";
            this.requestReadReceipt.Text = "Request a read receipt";
            this.requestReadReceipt.AutoSize = true;
            this.requestDeliveryNotifications.Name = "requestDeliveryNotifications";
            this.requestDeliveryNotifications.Text = "Request a delivery notification";
            this.requestDeliveryNotifications.AutoSize = true;
            this.sendBlindCopyToSender.Name = "sendBlindCopyToSender";
            this.sendBlindCopyToSender.Text = "Send a blind copy to the sender";
            this.sendBlindCopyToSender.AutoSize = true;
            AddField(this.fields, "From", this.sender);
            AddField(this.fields, "To", this.receipient);
            AddField(this.fields, "Subject", this.subject);
            AddField(this.fields, "Message", this.body);
            AddField(this.fields, null, this.requestReadReceipt);
            AddField(this.fields, null, this.requestDeliveryNotifications);
            AddField(this.fields, null, this.sendBlindCopyToSender);
            this.ok.Name = "ok";
            this.ok.Text = "Send";
            this.ok.Click += (s, e) => Controller.OnOk();
            this.cancel.Name = "cancel";
            this.cancel.Text = "Cancel";
            this.cancel.Click += (s, e) => Controller.OnCancel();
            this.buttons.Dock = DockStyle.Bottom;
            this.buttons.AutoSize = true;
            this.buttons.FlowDirection = FlowDirection.RightToLeft;
            this.buttons.Controls.Add(this.cancel);
            this.buttons.Controls.Add(this.ok);
            this.Controls.Add(this.fields);
            this.Controls.Add(this.buttons);
            this.Size = new Size(520, 420);
            this.ResumeLayout(false);
        }
    }
}
