/*
 * E-mail sending view contract: read-write Sender, Receipient, Subject and Body strings, and three
 * bool options for a read receipt, delivery notifications and a blind copy to the sender. It can
 * also load separate sender and receipient address collections.
 */
using Alrato.Data.Entities;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.Shared
{
	public interface ISendEmailView : IControlView
	{
		SendEmailController Controller { get; }
		string Sender { get; set; }
		string Receipient { get; set; }
		string Subject { get; set; }
		string Body { get; set; }
		bool RequestReadReceipt { get; set; }
		bool RequestDeliveryNotifications { get; set; }
		bool SendBlindCopyToSender { get; set; }

		void LoadSenderAddresses(DataObjectCollection<EmailAddress> emailAddresses);
		void LoadReceipientAddresses(DataObjectCollection<EmailAddress> emailAddresses);
	}
}
