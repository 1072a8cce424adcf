/*
 * Maps a Customer to a DebtorInfo, returning null for null; the VAT number fills
 * OrganisationNumber, and only the first e-mail address and phone number are copied, each left
 * unset when its list is null or empty.
 */
using Alrato.Ff.Core.Entities;
using Alrato.Common.CommonService;
using System.Runtime.CompilerServices;

namespace Alrato.Ff.Core.TOs {
	public class CustomerTO {

		[MethodImpl( MethodImplOptions.NoInlining )]
		public static DebtorInfo MapToDTO( Customer customer ) {
			if ( customer == null ) {
				return null;
			}

			DebtorInfo info = new DebtorInfo();
			info.Salutation = customer.Salutation;
			info.Name = customer.Name;
			info.Number = customer.Number.ToString();
			info.OrganisationNumber = customer.VatNumber;

			// default contact
			if ( customer.EmailAddresses != null && customer.EmailAddresses.Count > 0 ) {
				info.Email = customer.EmailAddresses[0].Address;
			}
			if ( customer.PhoneNumbers != null && customer.PhoneNumbers.Count > 0 ) {
				info.Phone = customer.PhoneNumbers[0].Number;
			}

			return info;
		}
	}
}
