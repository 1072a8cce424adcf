/*
 * Looks up and seeds VAT data held on Country entities: zones, groups, codes and the references
 * that bind a code to a zone and group for a validity window. Lookups such as GetCodeReference and
 * FindVatGroup scan a zone's references and filter by activity at a date.
 * EnsureDefaultVatConfiguration runs per-country seeding methods that find or create each entity
 * by a GUID scoped to that country, so repeated runs reuse existing rows. The Create and Lookup
 * properties fetch services from the current Session on each access. Two static helpers rewrite
 * the word VAT in display text to a country's own tax name.
 */
using System;
using System.Text.RegularExpressions;
using DataObjects.NET;
using DataObjects.NET.Attributes;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Exceptions;
using System.Runtime.CompilerServices;

namespace Alrato.Ff.Core.Services {
	/// <summary>
	///	VAT functionality.
	/// </summary>
	public abstract class VatService : DataService {
		/// <summary>
		/// Fetched from the Session on every access rather than cached in a field.
		/// </summary>
		[Transactional]
		protected CreationService Create { [MethodImpl( MethodImplOptions.NoInlining )] get { return Session.GetService<CreationService>(); } }

		[Transactional]
		protected LookupService Lookup { [MethodImpl( MethodImplOptions.NoInlining )] get { return Session.GetService<LookupService>(); } }

		/// <summary>
		/// Matches every case-insensitive occurrence of vat, even inside other words: with a tax
		/// name of GST, "20% VAT" becomes "20% GST", but "Private" also becomes "PriGSTe".
		/// </summary>
		private static readonly Regex taxNameModifier = new Regex( "vat", RegexOptions.IgnoreCase | RegexOptions.Compiled );

		[MethodImpl( MethodImplOptions.NoInlining )]
		public virtual VatCode GetCode( VatZone vatZone, VatGroup vatGroup, DateTime dateTime, bool suppressNoVatCodeDefinedException ) {
			// A null reference can only come back when suppressNoVatCodeDefinedException is true,
			// and it yields a null code rather than a null dereference.
			VatCodeReference codeRef = this.GetCodeReference( vatZone, vatGroup, dateTime, suppressNoVatCodeDefinedException );
			return codeRef != null ? codeRef.Code : null;
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public virtual VatCodeReference GetCodeReference( VatZone vatZone, VatGroup vatGroup, DateTime dateTime, bool suppressNoVatCodeDefinedException ) {
			if ( vatZone == null ) {
				throw new ArgumentNullException( "vatZone" );
			}
			if ( vatGroup == null ) {
				throw new ArgumentNullException( "vatGroup" );
			}
			// Scans every reference instead of stopping at the first match, so two references
			// active for the same group at the same date are caught. One match is returned, a
			// second throws ConflictingVatCodesDefinedException, and none throws
			// NoVatCodeDefinedException unless suppressed, in which case null is returned.
			VatCodeReference result = null;
			foreach ( VatCodeReference x in vatZone.Codes ) {
				if ( vatGroup == x.Group && x.IsActiveAt( dateTime ) ) {
					if ( result == null ) {
						result = x;
					} else {
						throw new ConflictingVatCodesDefinedException( vatZone, vatGroup, dateTime );
					}
				}
			}
			if ( result == null && suppressNoVatCodeDefinedException == false ) {
				throw new NoVatCodeDefinedException( vatZone, vatGroup, dateTime );
			}
			return result;
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public virtual Boolean TryGetVatZone( Country country, Guid guid, out VatZone vatZone ) {
			// Linear scan of this country's zones only, so a GUID need only be unique within one
			// country; the seeding below reuses the same zone, group and code GUIDs for Malta and
			// the United Kingdom.
			foreach ( VatZone z in country.VatZones ) {
				if ( z.Guid == guid ) {
					vatZone = z;
					return true;
				}
			}
			vatZone = null;
			return false;
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public virtual Boolean TryGetVatCode( Country country, Guid guid, out VatCode vatCode ) {
			// Same per-country GUID scan as TryGetVatZone, over the country's codes; the out value
			// is null when nothing matches.
			foreach ( VatCode c in country.VatCodes ) {
				if ( c.Guid == guid ) {
					vatCode = c;
					return true;
				}
			}
			vatCode = null;
			return false;
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public virtual Boolean TryGetVatGroup( Country country, Guid guid, out VatGroup vatGroup ) {
			foreach ( VatGroup g in country.VatGroups ) {
				if ( g.Guid == guid ) {
					vatGroup = g;
					return true;
				}
			}
			vatGroup = null;
			return false;
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public virtual void EnsureDefaultVatConfiguration() {
			EnsureMltVatConfiguration();
			EnsureUkVatConfig();
			EnsureUsVatConfig();
			EnsureAuVatConfig();
			EnsureZaVatConfig();

			EnsureIeVatConfig();
			EnsureCaVatConfig();
			EnsureInVatConfig();
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		private void EnsureMltVatConfiguration() {
			Country malta = Session.GetService<LocalizationService>().Malta;

			VatZone standardVatZone;
			Guid standardVatZoneGuid = new Guid( "3B3BEEAE-D395-4e73-9550-69BFBC77775C" );
			// The zone becomes the country's default only when it is created here; a zone found by
			// GUID leaves DefaultVatZone as it was.
			if ( TryGetVatZone( malta, standardVatZoneGuid, out standardVatZone ) == false ) {
				// Create default vat zone (standard vat)
				malta.DefaultVatZone = standardVatZone = Create.VatZone( malta, malta.Name, standardVatZoneGuid );
			}

			// For each rate the group is found or created, then the code, then a reference linking
			// the pair in the standard zone; an existing reference for the same zone and group is
			// returned rather than duplicated.
			VatGroup noneVatGroup = EnsureVatGroupExists( malta, new Guid( "D2CDDBF9-C5D0-4f11-9BFC-94CF128CC8CC" ), "None" );
			VatCode noneVatCode = EnsureVatCodeExists( malta, "0% VAT", 0M, new Guid( "B78E8D78-4306-4b6f-B4EF-CB0C68A0333D" ), "0% VAT" );
			EnsureVatCodeReferenceExists( standardVatZone, noneVatGroup, noneVatCode );

			VatGroup reducedVatGroup = EnsureVatGroupExists( malta, new Guid( "61F1E9FC-C446-450e-AEA5-22C191DF3C47" ), "Reduced" );
			VatCode reducedVatCode = EnsureVatCodeExists( malta, "5% VAT", 0.05M, new Guid( "9337E6C1-D2E5-47b6-B38A-3A1179B5857C" ), "5% VAT" );
			EnsureVatCodeReferenceExists( standardVatZone, reducedVatGroup, reducedVatCode );

			VatGroup sportsVatGroup = EnsureVatGroupExists( malta, new Guid( "513821C7-45C4-4885-ABFA-76CC0DEE5CFD" ), "Sports" );
			VatCode sportsVatCode = EnsureVatCodeExists( malta, "7% VAT", 0.07M, new Guid( "FDF05B1D-6D32-4D45-A0BB-A455A825A3D1" ), "7% VAT" );
			VatCodeReference sportsVatCodeReference = EnsureVatCodeReferenceExists( standardVatZone, sportsVatGroup, sportsVatCode );
			// Assigned on every run, so any stored start date on this reference is overwritten
			// with this value.
			sportsVatCodeReference.ActiveFrom = new DateTime( 2016, 01, 01 );

			VatGroup normalVatGroup = EnsureVatGroupExists( malta, new Guid( "298DCF80-5B40-46c9-998A-7AB32449B93A" ), "Normal" );
			// Only fills an empty default, so a default group chosen elsewhere is kept.
			if ( malta.DefaultVatGroup == null ) {
				malta.DefaultVatGroup = normalVatGroup;
			}
			VatCode normalVatCode = EnsureVatCodeExists( malta, "18% VAT", 0.18M, new Guid( "86BCB939-9324-44eb-A904-7C538FDC1AA9" ), "18% VAT" );
			EnsureVatCodeReferenceExists( standardVatZone, normalVatGroup, normalVatCode );
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		private void EnsureUkVatConfig() {
			Country uk = Session.GetService<LocalizationService>().UnitedKingdom;

			VatZone standardVatZone;
			Guid standardVatZoneGuid = new Guid( "3B3BEEAE-D395-4e73-9550-69BFBC77775C" );
			if ( TryGetVatZone( uk, standardVatZoneGuid, out standardVatZone ) == false ) {
				// Create default vat zone (standard vat)
				uk.DefaultVatZone = standardVatZone = Create.VatZone( uk, "Standard VAT", standardVatZoneGuid );
			}

			// The exempt zone is never made the default, and each United Kingdom group seeded here
			// is pointed at the 0% code within it, so a lookup in that zone resolves to 0%
			// whatever the group.
			Guid exemptVatZoneGuid = new Guid( "CA5BA284-BFB2-474B-9D56-B8D8BD00E342" );
			VatZone exemptVatZone;
			if ( TryGetVatZone( uk, exemptVatZoneGuid, out exemptVatZone ) == false ) {
				exemptVatZone = Create.VatZone( uk, "Exempt from VAT", exemptVatZoneGuid );
			}

			VatGroup noneVatGroup = EnsureVatGroupExists( uk, new Guid( "D2CDDBF9-C5D0-4f11-9BFC-94CF128CC8CC" ), "None" );
			VatCode noneVatCode = EnsureVatCodeExists( uk, "0% VAT", 0M, new Guid( "B78E8D78-4306-4b6f-B4EF-CB0C68A0333D" ), "0% VAT" );
			EnsureVatCodeReferenceExists( standardVatZone, noneVatGroup, noneVatCode );
			EnsureVatCodeReferenceExists( exemptVatZone, noneVatGroup, noneVatCode );

			VatGroup reducedVatGroup = EnsureVatGroupExists( uk, new Guid( "61F1E9FC-C446-450e-AEA5-22C191DF3C47" ), "Reduced" );
			VatCode reducedVatCode = EnsureVatCodeExists( uk, "5% VAT", 0.05M, new Guid( "9337E6C1-D2E5-47b6-B38A-3A1179B5857C" ), "5% VAT" );
			EnsureVatCodeReferenceExists( standardVatZone, reducedVatGroup, reducedVatCode );
			// The same 0% code now serves a second group in this zone; FindVatGroup on this zone
			// with the 0% code returns whichever of these references comes first in the zone's
			// Codes.
			EnsureVatCodeReferenceExists( exemptVatZone, reducedVatGroup, noneVatCode );

			VatGroup normalVatGroup = EnsureVatGroupExists( uk, new Guid( "298DCF80-5B40-46c9-998A-7AB32449B93A" ), "Normal" );
			if ( uk.DefaultVatGroup == null ) {
				uk.DefaultVatGroup = normalVatGroup;
			}
			// This has been set to inactive 04/01/2011
			VatCode vat175VatCode = EnsureVatCodeExists( uk, "17.5% VAT", 0.175M, new Guid( "86BCB939-9324-44eb-A904-7C538FDC1AA9" ), "17.5% VAT" );
			// The 17.5% and 20% references share the Normal group in the standard zone and are
			// split at one date, this one ending where the next starts. If IsActiveAt counted both
			// as active at that instant, GetCodeReference would throw
			// ConflictingVatCodesDefinedException there. The end date is reassigned on every run.
			EnsureVatCodeReferenceExists( standardVatZone, normalVatGroup, vat175VatCode ).ActiveUntil = new DateTime( 2011, 01, 04 );
			EnsureVatCodeReferenceExists( exemptVatZone, normalVatGroup, noneVatCode );

			VatCode vat20VatCode = EnsureVatCodeExists( uk, "20% VAT", 0.2M, new Guid( "21395A9C-5871-41fc-9C8B-12DEE16D9B20" ), "20% VAT" );
			EnsureVatCodeReferenceExists( standardVatZone, normalVatGroup, vat20VatCode ).ActiveFrom = new DateTime( 2011, 01, 04 );
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		private void EnsureUsVatConfig() {
			Country us = Session.GetService<LocalizationService>().UnitedStates;

			// Seeds only a country with no zones at all, creating one zone, group and 0% code
			// without GUIDs; once any zone exists, later runs skip this country entirely, so
			// nothing here is repaired or updated afterwards.
			if ( us.VatZones.Count == 0 ) {
				us.DefaultVatZone = Create.VatZone( us, "Predetermined" );
				us.DefaultVatGroup = Create.VatGroup( us, "General" );
				VatCode usVat = Create.VatCode( us, "General", 0M, "General" );
				Create.VatCodeReference( us.DefaultVatZone, us.DefaultVatGroup, usVat, true );
			}
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		private void EnsureZaVatConfig() {
			Country South_Africa = Session.GetService<LocalizationService>().SouthAfrica;

			// Same zone-count guard and single-rate seeding as the United States step.
			if ( South_Africa.VatZones.Count == 0 ) {
				South_Africa.DefaultVatZone = Create.VatZone( South_Africa, "Predetermined" );
				South_Africa.DefaultVatGroup = Create.VatGroup( South_Africa, "General" );
				VatCode vat = Create.VatCode( South_Africa, "General", 0M, "General" );
				Create.VatCodeReference( South_Africa.DefaultVatZone, South_Africa.DefaultVatGroup, vat, true );
			}
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		private void EnsureCaVatConfig() {
			Country canada = Session.GetService<LocalizationService>().Canada;

			// Same zone-count guard and single-rate seeding as the United States step.
			if ( canada.VatZones.Count == 0 ) {
				canada.DefaultVatZone = Create.VatZone( canada, "Predetermined" );
				canada.DefaultVatGroup = Create.VatGroup( canada, "General" );
				VatCode vat = Create.VatCode( canada, "General", 0M, "General" );
				Create.VatCodeReference( canada.DefaultVatZone, canada.DefaultVatGroup, vat, true );
			}
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		private void EnsureAuVatConfig() {
			Country australia = Session.GetService<LocalizationService>().Australia;

			// Same zone-count guard and single-rate seeding as the United States step.
			if ( australia.VatZones.Count == 0 ) {
				australia.DefaultVatZone = Create.VatZone( australia, "Predetermined" );
				australia.DefaultVatGroup = Create.VatGroup( australia, "General" );
				VatCode vat = Create.VatCode( australia, "General", 0M, "General" );
				Create.VatCodeReference( australia.DefaultVatZone, australia.DefaultVatGroup, vat, true );
			}
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		private void EnsureIeVatConfig() {
			Country ireland = Session.GetService<LocalizationService>().Ireland;

			VatZone standardVatZone;
			// Ireland uses its own zone, group and code GUIDs and adds Extra low and Low groups;
			// as for the United Kingdom, the exempt zone maps each seeded group to the 0% code.
			Guid standardVatZoneGuid = new Guid( "F4C0B453-14DD-4DDD-B2D0-F2B78F2A9BEA" );
			if ( TryGetVatZone( ireland, standardVatZoneGuid, out standardVatZone ) == false ) {
				// Create default vat zone (standard vat)
				ireland.DefaultVatZone = standardVatZone = Create.VatZone( ireland, "Standard VAT", standardVatZoneGuid );
			}

			Guid exemptVatZoneGuid = new Guid( "D6A1596B-A384-4837-BB19-531D2F8AC1CF" );
			VatZone exemptVatZone;
			if ( TryGetVatZone( ireland, exemptVatZoneGuid, out exemptVatZone ) == false ) {
				exemptVatZone = Create.VatZone( ireland, "Exempt from VAT", exemptVatZoneGuid );
			}

			VatGroup noneVatGroup = EnsureVatGroupExists( ireland, new Guid( "54D1CA87-683E-4E48-93AA-70825F3D50C6" ), "None" );
			VatCode noneVatCode = EnsureVatCodeExists( ireland, "0% VAT", 0M, new Guid( "EE99F6E9-CF35-48D0-8E93-5A21BF6432C7" ), "0% VAT" );
			EnsureVatCodeReferenceExists( standardVatZone, noneVatGroup, noneVatCode );
			EnsureVatCodeReferenceExists( exemptVatZone, noneVatGroup, noneVatCode );

			VatGroup extraLowVatGroup = EnsureVatGroupExists( ireland, new Guid( "17A5A1D1-1EB2-4E1C-8FE4-F83638593DAE" ), "Extra low" );
			VatCode extraLowVatCode = EnsureVatCodeExists( ireland, "4.8% VAT", 0.048M, new Guid( "B769A65C-D04B-4216-987E-03CA47F95C65" ), "4.8% VAT" );
			EnsureVatCodeReferenceExists( standardVatZone, extraLowVatGroup, extraLowVatCode );
			EnsureVatCodeReferenceExists( exemptVatZone, extraLowVatGroup, noneVatCode );

			VatGroup lowVatGroup = EnsureVatGroupExists( ireland, new Guid( "E58836E2-FA48-40D8-A5AF-5EC06C7C946E" ), "Low" );
			VatCode lowVatCode = EnsureVatCodeExists( ireland, "13.5% VAT", 0.135M, new Guid( "A5F0E582-1A18-4027-B254-F7DDCC35C65F" ), "13.5% VAT" );
			EnsureVatCodeReferenceExists( standardVatZone, lowVatGroup, lowVatCode );
			EnsureVatCodeReferenceExists( exemptVatZone, lowVatGroup, noneVatCode );

			VatGroup normalVatGroup = EnsureVatGroupExists( ireland, new Guid( "436AF4E7-B682-4964-B6C0-FA8D75A90CFA" ), "Normal" );
			if ( ireland.DefaultVatGroup == null ) {
				ireland.DefaultVatGroup = normalVatGroup;
			}

			VatCode vat21VatCode = EnsureVatCodeExists( ireland, "21% VAT", 0.21M, new Guid( "E4830DB5-D48A-4BED-9C6C-69DA087978AA" ), "21% VAT" );
			// The 21% and 23% references split the Normal group at one date, one ending where the
			// other starts, and both dates are reassigned on every run.
			EnsureVatCodeReferenceExists( standardVatZone, normalVatGroup, vat21VatCode ).ActiveUntil = new DateTime( 2011, 12, 31 );
			EnsureVatCodeReferenceExists( exemptVatZone, normalVatGroup, noneVatCode );

			VatCode vat23VatCode = EnsureVatCodeExists( ireland, "23% VAT", 0.23M, new Guid( "4EED3643-8415-4542-9EC1-D8222989D976" ), "23% VAT" );
			EnsureVatCodeReferenceExists( standardVatZone, normalVatGroup, vat23VatCode ).ActiveFrom = new DateTime( 2012, 01, 01 );
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		private void EnsureInVatConfig() {
			Country india = Session.GetService<LocalizationService>().India;
			// Same zone-count guard and single-rate seeding as the United States step.
			if ( india.VatZones.Count == 0 ) {
				india.DefaultVatZone = Create.VatZone( india, "Predetermined" );
				india.DefaultVatGroup = Create.VatGroup( india, "General" );
				VatCode vat = Create.VatCode( india, "General", 0M, "General" );
				Create.VatCodeReference( india.DefaultVatZone, india.DefaultVatGroup, vat, true );
			}
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		private VatCode EnsureVatCodeExists( Country country, String name, Decimal rate, Guid guid, String label ) {
			VatCode result;
			// Only the GUID is matched, so an existing code keeps its stored name, rate and label
			// even if they differ from the arguments.
			if ( TryGetVatCode( country, guid, out result ) == false ) {
				result = Create.VatCode( country, name, guid, rate, label );
			}
			return result;
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		private VatCodeReference EnsureVatCodeReferenceExists( VatZone defaultVatZone, VatGroup vatGroup, VatCode vatCode ) {
			// Searches the code's references rather than the zone's and needs both group and zone
			// to match, since one code can be linked under several groups or zones, each pair with
			// its own reference.
			foreach ( VatCodeReference vatCodeReference in vatCode.References ) {
				if ( vatCodeReference.Group == vatGroup && vatCodeReference.Zone == defaultVatZone ) {
					return vatCodeReference;
				}
			}
			return Create.VatCodeReference( defaultVatZone, vatGroup, vatCode, false );
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		private VatGroup EnsureVatGroupExists( Country country, Guid guid, String name ) {
			VatGroup result;
			// A group found by GUID keeps its stored name even if it differs from the argument.
			if ( !TryGetVatGroup( country, guid, out result ) ) {
				result = Create.VatGroup( country, name, guid );
			}
			return result;
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public virtual VatGroup FindVatGroup( VatZone vatZone, VatCode vatCode, DateTime dateTime ) {
			// Returns the group of the first reference in zone order that uses the code and is
			// active at the date, so a code shared by several groups yields only one of them. No
			// match throws VatConfigurationException rather than returning null.
			foreach ( VatCodeReference r in vatZone.Codes ) {
				if ( r.Code == vatCode && r.IsActiveAt( dateTime ) ) {
					return r.Group;
				}
			}
			throw new VatConfigurationException();
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public virtual VatCodeReference DoesCodeReferenceExist( VatZone vatZone, VatGroup vatGroup, VatCode vatCode, DateTime? activeFrom, DateTime? activeUntil ) {
			if ( vatZone == null ) {
				throw new ArgumentNullException( "vatZone" );
			}
			if ( vatGroup == null ) {
				throw new ArgumentNullException( "vatGroup" );
			}
			if ( vatCode == null ) {
				throw new ArgumentNullException( "vatCode" );
			}

			// Returns the first reference for the group whose validity window overlaps the
			// requested one, with null ends treated as open. The comparisons are strict, so
			// windows that only touch do not overlap: a reference ending at T and a request
			// starting at T fail the first test, because T < T is false.
			foreach ( VatCodeReference r in vatZone.Codes ) {
				if ( vatGroup == r.Group ) {
					if ( ( activeFrom ?? DateTime.MinValue ) < ( r.ActiveUntil ?? DateTime.MaxValue ) ) {
						if ( ( activeUntil ?? DateTime.MaxValue ) > ( r.ActiveFrom ?? DateTime.MinValue ) ) {
							return r;
						}
					}
				}
			}
			return null;
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public static String GetProperTaxName( Country country, String text, Culture culture ) {
			if ( country == null ) {
				return text;
			}
			// A null country or a null or empty tax name for this culture leaves the text
			// unchanged.
			string taxName = country.GetTaxName( culture );
			if ( String.IsNullOrEmpty( taxName ) ) {
				return text;
			} else {
				return taxNameModifier.Replace( text, taxName );
			}
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public static String GetProperTaxName( Country country, String text ) {
			if ( country == null ) {
				return text;
			}
			// Differs from the overload above only in taking the country's default culture.
			string taxName = country.GetTaxName( country.GetDefaultCulture() );
			if ( String.IsNullOrEmpty( taxName ) ) {
				return text;
			} else {
				return taxNameModifier.Replace( text, taxName );
			}
		}
	}
}
