/*
 * Lists the ways a document can be delivered to its recipient.
 */
namespace Alrato.Ff.Core.Entities
{
	public enum DocumentDelivery
	{
		PostalMail,

		Fax,

		ByHand,

		Email
	}
}
