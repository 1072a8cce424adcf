using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net.Mail;

namespace Alrato.WinForms.Mapi
{
    /// <summary>
    /// A message for the default mail client. There is no MAPI on this platform: Send writes the
    /// message with its attachments as a standard .eml file into the outbox folder that the
    /// application setting "MailOutbox" names (default: Outbox in the user's application data),
    /// where the mail client picks it up.
    /// </summary>
    public class MailMessage
    {
        private readonly List<MailAddress> recipients = new List<MailAddress>();
        private readonly List<MapiAttachment> attachments = new List<MapiAttachment>();

        public string Subject { get; set; }

        public string Body { get; set; }

        public void AddRecipient(string name, string address)
        {
            recipients.Add(new MailAddress(address, name));
        }

        public void Attach(string path)
        {
            attachments.Add(new MapiAttachment { name = Path.GetFileName(path), path = path, position = -1 });
        }

        /// <summary>
        /// Writes the message into the outbox folder; true when it was written.
        /// </summary>
        public bool Send()
        {
            string outbox = ConfigurationManager.AppSettings["MailOutbox"];
            if (string.IsNullOrEmpty(outbox))
                outbox = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Outbox");
            Directory.CreateDirectory(outbox);
            using (var message = new System.Net.Mail.MailMessage())
            using (var client = new SmtpClient { DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory, PickupDirectoryLocation = outbox })
            {
                message.From = new MailAddress("outbox@localhost");
                foreach (MailAddress recipient in recipients)
                    message.To.Add(recipient);
                message.Subject = Subject;
                message.Body = Body;
                foreach (MapiAttachment attachment in attachments)
                    message.Attachments.Add(new Attachment(attachment.path) { Name = attachment.name });
                client.Send(message);
            }
            return true;
        }
    }
}
