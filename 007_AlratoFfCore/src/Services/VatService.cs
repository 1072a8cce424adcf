/*
 * Resolves and seeds VAT configuration. A country owns VAT zones, groups and codes, and a code
 * reference ties a zone and a group to a code, optionally within an active time window.
 * GetCodeReference picks the single reference that is active for a zone and group at a given
 * moment, and GetCode returns only its code; FindVatGroup works the other way, from a code to a
 * group. EnsureDefaultVatConfiguration runs six per-country seeders, which look up each zone,
 * group and code by a fixed Guid and create only what is missing, so running it again adds no
 * duplicates. All objects are created through the CreationService taken from the current Session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataObjects.NET;
using DataObjects.NET.Attributes;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Exceptions;
using Alrato.Ff.Core;

namespace Alrato.Ff.Core.Services
{
	public abstract class VatService : DataService
	{
		#region Implementation

		/// <summary>
		/// Resolved from the session on every access rather than cached in a field.
		/// </summary>
		[Transactional(TransactionMode.TransactionRequired)]
		protected CreationService Create
		{
			get { return Session.GetService<CreationService>(); }
		}

		/// <summary>
		/// Resolved from the session on every access, like Create.
		/// </summary>
		[Transactional(TransactionMode.TransactionRequired)]
		protected LookupService Lookup
		{
			get { return Session.GetService<LookupService>(); }
		}

		#endregion

		#region Choosing the VAT code

		/// <summary>
		/// Lets GetCodeReference choose, so the same exceptions apply; the result is null only when
		/// nothing is active and the suppress flag is true.
		/// </summary>
		public virtual VatCode GetCode(VatZone vatZone, VatGroup vatGroup, DateTime dateTime, bool suppressNoVatCodeDefinedException)
		{
			VatCodeReference reference = GetCodeReference(vatZone, vatGroup, dateTime, suppressNoVatCodeDefinedException);
			return (null == reference) ? null : reference.Code;
		}

		/// <summary>
		/// Scans all references in the zone and keeps the one whose group matches and which is
		/// active at dateTime. A second match throws ConflictingVatCodesDefinedException instead of
		/// picking one. No match throws NoVatCodeDefinedException, or returns null when the
		/// suppress flag is set. For example, the UK standard zone holds two Normal-group
		/// references, one with an ActiveUntil and one with an ActiveFrom at the same date, so
		/// IsActiveAt must not treat both as active at that date, or this method throws.
		/// </summary>
		public virtual VatCodeReference GetCodeReference(VatZone vatZone, VatGroup vatGroup, DateTime dateTime, bool suppressNoVatCodeDefinedException)
		{
			// A missing zone or group is treated as an argument error, not as "no code defined".
			if (null == vatZone)
				throw new ArgumentNullException("vatZone");
			if (null == vatGroup)
				throw new ArgumentNullException("vatGroup");

			VatCodeReference result = null;
			// The loop does not stop at the first match, so that a second active match is still
			// found and reported.
			foreach (VatCodeReference reference in vatZone.Codes)
				if ((vatGroup == reference.Group) && reference.IsActiveAt(dateTime))
				{
					if (null == result)
						result = reference;
					else
						throw new ConflictingVatCodesDefinedException(vatZone, vatGroup, dateTime);
				}

			// The null check comes after the loop, so the conflict check takes priority over the
			// missing-code check.
			if ((null == result) && !suppressNoVatCodeDefinedException)
				throw new NoVatCodeDefinedException(vatZone, vatGroup, dateTime);

			return result;
		}

		#endregion

		#region Configuration

		/// <summary>
		/// Linear search of the country's zones by Guid that returns the first match; the out value
		/// is null when nothing matches. country must not be null.
		/// </summary>
		public virtual Boolean TryGetVatZone(Country country, Guid guid, out VatZone vatZone)
		{
			foreach (VatZone zone in country.VatZones)
				if (zone.Guid == guid)
				{
					vatZone = zone;
					return true;
				}

			vatZone = null;
			return false;
		}

		/// <summary>
		/// Same search as TryGetVatZone, over the country's VAT codes.
		/// </summary>
		public virtual Boolean TryGetVatCode(Country country, Guid guid, out VatCode vatCode)
		{
			foreach (VatCode code in country.VatCodes)
				if (code.Guid == guid)
				{
					vatCode = code;
					return true;
				}

			vatCode = null;
			return false;
		}

		/// <summary>
		/// Same search as TryGetVatZone, over the country's VAT groups.
		/// </summary>
		public virtual Boolean TryGetVatGroup(Country country, Guid guid, out VatGroup vatGroup)
		{
			foreach (VatGroup group in country.VatGroups)
				if (group.Guid == guid)
				{
					vatGroup = group;
					return true;
				}

			vatGroup = null;
			return false;
		}

		/// <summary>
		/// Runs the six country seeders in a fixed order; each one works only on the country it
		/// gets from LocalizationService.
		/// </summary>
		public virtual void EnsureDefaultVatConfiguration()
		{
			EnsureUkVatConfig();
			EnsureUsVatConfig();
			EnsureAuVatConfig();
			EnsureZaVatConfig();
			EnsureIeVatConfig();
			EnsureCaVatConfig();
		}

		/// <summary>
		/// Builds a standard zone and an exempt zone with three groups. In the exempt zone, None,
		/// Reduced and Normal all map to the 0% code. In the standard zone, None maps to 0%,
		/// Reduced to 5%, and Normal to 17.5% and then to 20%, with the two split at one date.
		/// </summary>
		private void EnsureUkVatConfig()
		{
			Country country = Session.GetService<LocalizationService>().UnitedKingdom;

			// Let's get the VAT zone for the normal situation. Sure, there should be at least one zone,
			// but it is always a good idea to make no assumptions about the details of database population...
			VatZone defaultVatZone;
			// The zone becomes the country's DefaultVatZone only when it is created here; if a
			// zone is found by Guid, the existing default is left unchanged.
			if (!TryGetVatZone(country, new Guid("3B3BEEAE-D395-4e73-9550-69BFBC77775C"), out defaultVatZone))
				country.DefaultVatZone = defaultVatZone = Create.VatZone(country, "Standard VAT", new Guid("3B3BEEAE-D395-4e73-9550-69BFBC77775C"));

			// Next, we ensure that there is also an exempt zone for this country:
			VatZone exemptZone;
			// The exempt zone is never made the default zone.
			if (!TryGetVatZone(country, new Guid("CA5BA284-BFB2-474B-9D56-B8D8BD00E342"), out exemptZone))
				exemptZone = Create.VatZone(country, "Exempt from VAT", new Guid("CA5BA284-BFB2-474B-9D56-B8D8BD00E342"));

			// We define zero VAT to be the group named "None", unless it already exists:
			VatGroup zeroGroup = EnsureVatGroupExists(country, new Guid("D2CDDBF9-C5D0-4f11-9BFC-94CF128CC8CC"), "None");

			// Then, we create a 0% VAT code configured for this situation:
			VatCode zeroCode = EnsureVatCodeExists(country, "0% VAT", 0.00M, new Guid("B78E8D78-4306-4b6f-B4EF-CB0C68A0333D"));

			// Finally, it is used in the normal and in the exempt zone for the "None" group:
			EnsureVatCodeReferenceExists(defaultVatZone, zeroGroup, zeroCode);
			// The same 0% code serves both zones; the two references stay separate because
			// EnsureVatCodeReferenceExists matches on the zone as well as the group.
			EnsureVatCodeReferenceExists(exemptZone, zeroGroup, zeroCode);

			// We need a reduced VAT group to hold the reduced VAT codes to use when housing constructions are involved:
			VatGroup reducedGroup = EnsureVatGroupExists(country, new Guid("61F1E9FC-C446-450e-AEA5-22C191DF3C47"), "Reduced");

			// We use a 5% VAT rate:
			VatCode pos5Code = EnsureVatCodeExists(country, "5% VAT", 0.05M, new Guid("9337E6C1-D2E5-47b6-B38A-3A1179B5857C"));

			// The two references are now established:
			EnsureVatCodeReferenceExists(defaultVatZone, reducedGroup, pos5Code);
			EnsureVatCodeReferenceExists(exemptZone, reducedGroup, zeroCode);

			// We create a VAT group which should be the default one, because it is expected to be the most common one:
			VatGroup normalGroup = EnsureVatGroupExists(country, new Guid("298DCF80-5B40-46c9-998A-7AB32449B93A"), "Normal");
			// The default group is filled in only when it is empty, so a group chosen earlier is
			// kept when this runs again.
			if (null == country.DefaultVatGroup)
				country.DefaultVatGroup = normalGroup;

			// We invent an intermediate VAT code:
			VatCode pos175Code = EnsureVatCodeExists(country, "17.5% VAT", 0.175M, new Guid("86BCB939-9324-44eb-A904-7C538FDC1AA9"));

			// ... and the normal and exempt references are created based on it:
			EnsureVatCodeReferenceExists(defaultVatZone, normalGroup, pos175Code).ActiveUntil = new DateTime(2011, 1, 4);
			// This exempt reference has no time bounds, so Normal maps to 0% in the exempt zone at
			// every date.
			EnsureVatCodeReferenceExists(exemptZone, normalGroup, zeroCode);

			// Lastly, we construct the 20% rate which will make sense from 4th January 2011 and onwards:
			VatCode pos20Code = EnsureVatCodeExists(country, "20% VAT", 0.2M, new Guid("21395A9C-5871-41fc-9C8B-12DEE16D9B20"));
			// ActiveFrom here, like ActiveUntil on the 17.5% reference above, is assigned on every
			// run, whether the reference was found or created, so both bounds are reset to the
			// same date each time.
			EnsureVatCodeReferenceExists(defaultVatZone, normalGroup, pos20Code).ActiveFrom = new DateTime(2011, 1, 4);
		}

		/// <summary>
		/// Seeds one zone named after the country, with a None group mapped to a 0% "No VAT" code;
		/// None becomes the default group when none is set.
		/// </summary>
		private void EnsureUsVatConfig()
		{
			Country country = Session.GetService<LocalizationService>().UnitedStates;
			VatZone defaultVatZone;
			if (!TryGetVatZone(country, new Guid("5F447B0F-34BF-4d29-A938-359B2A9819E6"), out defaultVatZone))
				country.DefaultVatZone = defaultVatZone = Create.VatZone(country, country.Name, new Guid("5F447B0F-34BF-4d29-A938-359B2A9819E6"));

			VatGroup noneVatGroup = EnsureVatGroupExists(country, new Guid("CD26EF7F-18A6-4f8b-9EF4-499F256F1122"), "None");

			VatCode noVatZeroPctVatCode = EnsureVatCodeExists(country, "No VAT", 0.00M, new Guid("7C2292CD-9EC8-4672-AABC-3BB11772751F"));

			EnsureVatCodeReferenceExists(defaultVatZone, noneVatGroup, noVatZeroPctVatCode);

			if (null == country.DefaultVatGroup)
				country.DefaultVatGroup = noneVatGroup;
		}

		/// <summary>
		/// Same single-zone, single-group pattern as EnsureUsVatConfig, with this country's own
		/// Guids.
		/// </summary>
		private void EnsureZaVatConfig()
		{
			Country country = Session.GetService<LocalizationService>().SouthAfrica;
			VatZone defaultVatZone;
			if (!TryGetVatZone(country, new Guid("4D88D0E1-DC2D-456C-8DB7-FCB4E81285EE"), out defaultVatZone))
				country.DefaultVatZone = defaultVatZone = Create.VatZone(country, country.Name, new Guid("4D88D0E1-DC2D-456C-8DB7-FCB4E81285EE"));

			VatGroup noneVatGroup = EnsureVatGroupExists(country, new Guid("6D605F38-A04D-439C-9639-F02F9FC35C6E"), "None");

			VatCode noVatZeroPctVatCode = EnsureVatCodeExists(country, "No VAT", 0.00M, new Guid("8382131B-4B43-4F13-962B-1A18999C107F"));

			EnsureVatCodeReferenceExists(defaultVatZone, noneVatGroup, noVatZeroPctVatCode);

			if (null == country.DefaultVatGroup)
				country.DefaultVatGroup = noneVatGroup;
		}

		/// <summary>
		/// Same single-zone, single-group pattern as EnsureUsVatConfig, with this country's own
		/// Guids.
		/// </summary>
		private void EnsureCaVatConfig()
		{
			Country country = Session.GetService<LocalizationService>().Canada;
			VatZone defaultVatZone;
			if (!TryGetVatZone(country, new Guid("44D502DC-D968-4CA6-BC98-E648C431A919"), out defaultVatZone))
				country.DefaultVatZone = defaultVatZone = Create.VatZone(country, country.Name, new Guid("44D502DC-D968-4CA6-BC98-E648C431A919"));

			VatGroup noneVatGroup = EnsureVatGroupExists(country, new Guid("D5C2F61A-8080-4A3E-94C8-8930AC37CA96"), "None");

			VatCode noVatZeroPctVatCode = EnsureVatCodeExists(country, "No VAT", 0.00M, new Guid("E1C37ECB-A577-4FF0-B877-968D4B55B90A"));

			EnsureVatCodeReferenceExists(defaultVatZone, noneVatGroup, noVatZeroPctVatCode);

			if (null == country.DefaultVatGroup)
				country.DefaultVatGroup = noneVatGroup;
		}

		/// <summary>
		/// Same single-zone, single-group pattern as EnsureUsVatConfig, with this country's own
		/// Guids.
		/// </summary>
		private void EnsureAuVatConfig()
		{
			Country country = Session.GetService<LocalizationService>().Australia;
			VatZone defaultVatZone;
			if (!TryGetVatZone(country, new Guid("F03DA25F-1965-4413-9E24-8891A4930550"), out defaultVatZone))
				country.DefaultVatZone = defaultVatZone = Create.VatZone(country, country.Name, new Guid("F03DA25F-1965-4413-9E24-8891A4930550"));

			VatGroup noneVatGroup = EnsureVatGroupExists(country, new Guid("397A79BB-E018-4E9F-B86E-1FB0380964B5"), "None");

			VatCode noVatZeroPctVatCode = EnsureVatCodeExists(country, "No VAT", 0.00M, new Guid("A4E286AF-3E7B-497F-AD9C-7669A37E623D"));

			EnsureVatCodeReferenceExists(defaultVatZone, noneVatGroup, noVatZeroPctVatCode);

			if (null == country.DefaultVatGroup)
				country.DefaultVatGroup = noneVatGroup;
		}

		/// <summary>
		/// Follows the UK layout with a standard zone and an exempt zone and four groups: None at
		/// 0%, Extra low at 4.8%, Low at 13.5% and Normal at 21%. Each group maps to the 0% code in
		/// the exempt zone, and no reference here gets time bounds.
		/// </summary>
		private void EnsureIeVatConfig()
		{
			Country country = Session.GetService<LocalizationService>().Ireland;
			VatZone defaultVatZone;
			if (!TryGetVatZone(country, new Guid("F4C0B453-14DD-4DDD-B2D0-F2B78F2A9BEA"), out defaultVatZone))
				country.DefaultVatZone = defaultVatZone = Create.VatZone(country, "Standard VAT", new Guid("F4C0B453-14DD-4DDD-B2D0-F2B78F2A9BEA"));

			VatZone exemptZone;
			if (!TryGetVatZone(country, new Guid("D6A1596B-A384-4837-BB19-531D2F8AC1CF"), out exemptZone))
				exemptZone = Create.VatZone(country, "Exempt from VAT", new Guid("D6A1596B-A384-4837-BB19-531D2F8AC1CF"));

			VatGroup noneVatGroup = EnsureVatGroupExists(country, new Guid("54D1CA87-683E-4E48-93AA-70825F3D50C6"), "None");

			VatCode zeroCode = EnsureVatCodeExists(country, "0% VAT", 0.00M, new Guid("EE99F6E9-CF35-48D0-8E93-5A21BF6432C7"));

			EnsureVatCodeReferenceExists(defaultVatZone, noneVatGroup, zeroCode);
			EnsureVatCodeReferenceExists(exemptZone, noneVatGroup, zeroCode);

			VatGroup extraLowVatGroup = EnsureVatGroupExists(country, new Guid("17A5A1D1-1EB2-4E1C-8FE4-F83638593DAE"), "Extra low");

			VatCode pos48Code = EnsureVatCodeExists(country, "4.8% VAT", 0.048M, new Guid("B769A65C-D04B-4216-987E-03CA47F95C65"));

			EnsureVatCodeReferenceExists(defaultVatZone, extraLowVatGroup, pos48Code);
			EnsureVatCodeReferenceExists(exemptZone, extraLowVatGroup, zeroCode);

			VatGroup lowVatGroup = EnsureVatGroupExists(country, new Guid("E58836E2-FA48-40D8-A5AF-5EC06C7C946E"), "Low");

			VatCode pos135Code = EnsureVatCodeExists(country, "13.5% VAT", 0.135M, new Guid("A5F0E582-1A18-4027-B254-F7DDCC35C65F"));

			EnsureVatCodeReferenceExists(defaultVatZone, lowVatGroup, pos135Code);
			EnsureVatCodeReferenceExists(exemptZone, lowVatGroup, zeroCode);

			VatGroup normalGroup = EnsureVatGroupExists(country, new Guid("436AF4E7-B682-4964-B6C0-FA8D75A90CFA"), "Normal");
			// Normal becomes the default group only when no default is set yet.
			if (null == country.DefaultVatGroup)
				country.DefaultVatGroup = normalGroup;

			VatCode pos21Code = EnsureVatCodeExists(country, "21% VAT", 0.21M, new Guid("E4830DB5-D48A-4BED-9C6C-69DA087978AA"));

			EnsureVatCodeReferenceExists(defaultVatZone, normalGroup, pos21Code);
			EnsureVatCodeReferenceExists(exemptZone, normalGroup, zeroCode);
		}

		/// <summary>
		/// Looks up by Guid only; when a code is found, the name and rate passed in are ignored, so
		/// changing a rate here does not update a code that already exists.
		/// </summary>
		private VatCode EnsureVatCodeExists(Country country, String name, decimal rate, Guid guid)
		{
			VatCode code;
			if (!TryGetVatCode(country, guid, out code))
				code = Create.VatCode(country, name, guid, rate);

			return code;
		}

		/// <summary>
		/// Searches the code's own References, not the zone's Codes, for a reference with the same
		/// group and zone, and returns it unchanged; otherwise it creates a new one, passing false
		/// as the last argument. Callers get the reference object itself, so they can set
		/// ActiveFrom or ActiveUntil on it directly.
		/// </summary>
		private VatCodeReference EnsureVatCodeReferenceExists(VatZone defaultVatZone, VatGroup vatGroup, VatCode vatCode)
		{
			foreach (VatCodeReference reference in vatCode.References)
				if ((reference.Group == vatGroup)
					&& (reference.Zone == defaultVatZone))
					return reference;

			return Create.VatCodeReference(defaultVatZone, vatGroup, vatCode, false);
		}

		/// <summary>
		/// As with codes, the name is used only when a new group is created; an existing group
		/// keeps its name.
		/// </summary>
		private VatGroup EnsureVatGroupExists(Country country, Guid guid, String name)
		{
			VatGroup group;
			if (!TryGetVatGroup(country, guid, out group))
				group = Create.VatGroup(country, name, guid);

			return group;
		}

		/// <summary>
		/// Reverse lookup: returns the group of the first reference in the zone that uses vatCode
		/// and is active at dateTime. When several groups share a code, as the 0% code does in the
		/// UK exempt zone (None, Reduced and Normal), the first one in enumeration order wins. It
		/// never returns null and throws VatConfigurationException when nothing matches.
		/// </summary>
		public virtual VatGroup FindVatGroup(VatZone vatZone, VatCode vatCode, DateTime dateTime)
		{
			foreach (VatCodeReference reference in vatZone.Codes)
				if ((reference.Code == vatCode) && reference.IsActiveAt(dateTime))
					return reference.Group;

			throw new VatConfigurationException();
		}

		/// <summary>
		/// Returns a matching reference in the zone, or null when there is none. Custom references
		/// match on group alone plus a time-window overlap test; non-custom references must match
		/// group, zone and code exactly, with no time check. For example, a custom reference with
		/// ActiveFrom t1 and no ActiveUntil overlaps a query from t0 to t2 whenever t2 &gt; t1,
		/// because its missing end becomes MaxValue.
		/// </summary>
		public virtual VatCodeReference DoesCodeReferenceExist(VatZone vatZone, VatGroup vatGroup, VatCode vatCode, DateTime? activeFrom, DateTime? activeUntil)
		{
			if (null == vatZone)
				throw new ArgumentNullException("vatZone");

			if (null == vatGroup)
				throw new ArgumentNullException("vatGroup");

			if (null == vatCode)
				throw new ArgumentNullException("vatCode");

			VatCodeReference result = null;
			// The loop never breaks, so when several references match, the last one in enumeration
			// order is returned.
			foreach (VatCodeReference reference in vatZone.Codes)
				if (reference.IsCustom)
				{
					// The strict < and > mean that windows which only touch at a boundary do not
					// overlap; null bounds are replaced by MinValue or MaxValue, which leaves that
					// side open.
					if (vatGroup == reference.Group)
						if (activeFrom.GetValueOrDefault(DateTime.MinValue) < reference.ActiveUntil.GetValueOrDefault(DateTime.MaxValue))
							if (activeUntil.GetValueOrDefault(DateTime.MaxValue) > reference.ActiveFrom.GetValueOrDefault(DateTime.MinValue))
								result = reference;
				}
				else
				{
					// Non-custom references match only on the exact group, zone and code,
					// regardless of activeFrom and activeUntil.
					if ((vatGroup == reference.Group) && (vatZone == reference.Zone) && (vatCode == reference.Code))
						result = reference;
				}
			return result;
		}

		#endregion
	}
}
