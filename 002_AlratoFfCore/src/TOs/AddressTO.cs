/*
 * Maps an Address entity to an AddressInfo, returning null for a null address; a non-empty third
 * address line is appended to the second after a newline.
 */
using System;
using Alrato.Ff.Core.Entities;
using Alrato.Common.CommonService;
using System.Runtime.CompilerServices;

namespace Alrato.Ff.Core.TOs {
	public class AddressTO {

		[MethodImpl( MethodImplOptions.NoInlining )]
		public static AddressInfo MapToDTO( Address address ) {
			if ( address == null ) {
				return null;
			}

			AddressInfo info = new AddressInfo();
			info.Address1 = address.Address1;
			info.Address2 = address.Address2;

			if ( !String.IsNullOrEmpty( address.Address3 ) ) {
				info.Address2 += Environment.NewLine + address.Address3;
			}

			info.City = address.City;
			info.Country = address.Country;
			info.PostalCode = address.PostalCode;

			return info;
		}
	}
}
