using System;
using System.Resources;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DataObjects.NET.Attributes;
using DataObjects.NET.Helpers;
using Alrato.Ff.Core.Properties;
using Alrato.Common;
using CommonService = Alrato.Common.CommonService;
using Alrato.Data;
using Alrato.Data.Services;
using Alrato.Data.Entities;
using DataObjects.NET;
using System.Runtime.CompilerServices;
using Alrato.Ff.Core.Services;
using Alrato.Ff.Core.Exceptions;
using DataObjects.NET.Security;
using DataObjects.NET.Security.Permissions;

namespace Alrato.Ff.Core.Entities {
	#region class FsAccount

	/// <summary>
	/// The current local FS account.
	/// </summary>
	public abstract class FsAccount : EntityBase {
		/// <summary>
		/// Gets collection of company profiles associated with the current account. 
		/// </summary>
		[PairTo(typeof(CompanyProfile), "FsAccount")]
		public abstract DataObjectCollection<CompanyProfile> CompanyProfiles { get; }

		/// <summary>
		/// Gets or sets account id.
		/// </summary>
		[Indexed]
		public abstract int UserAccountID { get; set; }

		/// <summary>
		/// Gets or sets email address for the current account.
		/// </summary>
		[Validator(typeof(UniqueValidator))]
		[Length(128)]
		public abstract String Email { get; set; }

		/// <summary>
		/// Gets or sets password for the current account.
		/// </summary>
		[Nullable, Length(50)]
		public abstract String Password { get; set; }

		/// <summary>
		/// Gets or sets last message received.
		/// </summary>
		public abstract DateTime LastMessageReceived { get; set; }

		/// <inheritdoc/>
		public override DataObject SecurityParent {
			get {
				DataObject result;
				// The container is read with security disabled, because resolving the parent must
				// not itself require permissions.
				using (CreateSecurityDisabler())
					result = Session.GetService<Services.SecurityService>().FsAccountContainer;
				return result;
			}
		}
		#region Construction
		/// <summary>
		/// Creates new instance of <see cref="FsAccount"/>.
		/// </summary>
		/// <param name="session">A current session.</param>
		/// <param name="data">A data for the new instance.</param>
		/// <returns>New instance of <see cref="FsAccount"/>.</returns>
		public static FsAccount Create(Session session, CommonService.UserAccountData data)
		{
			return session.CreateObject<FsAccount>(data);
		}

		/// <summary>
		/// Creates new instance of <see cref="FsAccount"/>.
		/// </summary>
		/// <param name="session">A current session.</param>
		/// <param name="data">A data for the new instance.</param>
		/// <param name="password">The password for the new instance.</param>
		/// <returns>New instance of <see cref="FsAccount"/>.</returns>
		public static FsAccount Create(Session session, CommonService.UserAccountData data, string password)
		{
			return session.CreateObject<FsAccount>(data, password);
		}

		/// <inheritdoc/>
		protected override void OnCreate()
		{
			// Creation must go through an overload taking account data or an email. A plain create
			// fails at runtime.
			throw new Exception("FsAccount.OnCreate() - Use overload");
		}

		/// <summary>
		/// A callback method to invoke when the instance is created, but before it is registered in the system with its key.
		/// </summary>
		/// <param name="userAccountData">Account data from the SoldeVik web server.</param>
		/// <param name="password">Account password.</param>
		protected virtual void OnCreate(
			CommonService.UserAccountData userAccountData, string password)
		{
			Update(userAccountData, password);
		}

		/// <summary>
		/// A callback method to invoke when the instance is created, but before it is registered in the system with its key.
		/// </summary>
		/// <param name="userAccountData">Account data from the SoldeVik web server.</param>
		protected virtual void OnCreate(
			CommonService.UserAccountData userAccountData)
		{
			Update(userAccountData);
		}

		/// <summary>
		/// A callback method to invoke when the instance is created, but before it is registered in the system with its key.
		/// </summary>
		/// <param name="email">Email to set.</param>
		protected virtual void OnCreate(string email)
		{
			Email = email;
		}
		#endregion
		/// <summary>
		/// Updates entity properties accordingly the specified <paramref name="userAccountData"/> and <paramref name="password"/>.
		/// </summary>
		/// <param name="userAccountData">Account data from the SoldeVik web server.</param>
		/// <param name="password">Account password.</param>
		public virtual void Update(CommonService.UserAccountData userAccountData, string password)
		{
			Update(userAccountData);
			// The password is set after Update, which never touches it. The overload without a
			// password leaves any stored password as it was.
			Password = password;
		}

		/// <summary>
		/// Updates entity properties accordingly the specified <paramref name="userAccountData"/>.
		/// </summary>
		/// <param name="userAccountData">Account data from the SoldeVik web server.</param>
		public virtual void Update(CommonService.UserAccountData userAccountData)
		{
			// UserAccountID and Email are overwritten from server data each time. Email must stay
			// unique, or validation fails.
			UserAccountID = userAccountData.UserAccountID;
			Email = userAccountData.Email;
		}

		/// <summary>
		/// Gets credentials for user account.
		/// </summary>
		/// <returns>The credentials for user.</returns>
		public virtual CommonService.Credentials GetCredentials()
		{
			// The product is always Finance, whatever the account.
			return new CommonService.Credentials {
				Email = Email,
				UserAccountID = UserAccountID,
				Password = Password,
				Product = CommonService.FsProduct.Finance
			};
		}

		/// <summary>
		/// Checks account credentials.
		/// </summary>
		/// <returns>Returns <b>true</b> if credentials are valid, otherwise returns <b>false</b>.</returns>
		public virtual bool AreCredentialsValid()
		{
			return Session.GetService<OnlineService>().AreCredentialsValid(GetCredentials());
		}

		/// <summary>
		/// Creates new list of online company profiles.
		/// </summary>
		/// <returns>new list of online company profiles.</returns>
		/// <param name="excludeLocalProfiles">Excludes local profiles if <b>true</b>.</param>
		public virtual IList<CommonService.CompanyProfileData> GetOnlineCompanyProfiles(bool excludeLocalProfiles)
		{
			try {
				// Calls the static server and not the session's OnlineService instance.
				var userAccount = OnlineService.Server.GetUserAccountData(GetCredentials());
				OnlineService.LinkWrappers(userAccount);
				var result = new List<CommonService.CompanyProfileData>(userAccount.CompanyProfiles);
				if (excludeLocalProfiles)
				{
					// Loads the local profiles once before the nested loop below.
					CompanyProfiles.Preload();
					// The loop runs over a copy, because removing items from result while
					// enumerating it would throw.
					foreach (var companyProfileData in new List<CommonService.CompanyProfileData>(result))
						foreach (var companyProfile in CompanyProfiles)
							if (companyProfileData.Number == companyProfile.Number)
							{
								result.Remove(companyProfileData);
								break;
							}
				}
				// A read-only wrapper, so callers cannot change the list.
				return result.AsReadOnly();
			}
			catch (Exception ex)
			{
				var userException = OnlineService.ConvertException(ex);
				// Throws the converted user-facing exception when one exists. Otherwise it
				// rethrows and keeps the original stack trace.
				if (userException != ex)
					throw userException;
				throw;
			}
		}
	} 
	#endregion

	#region class License
	/// <summary>
	/// Software license.
	/// </summary>
	public abstract class License : EntityBase, ITypeBasedSecurity, IComparable<License> {
		/// <summary>
		/// Occurs when a new instance is either created or committed if it was created within a transaction.
		/// </summary>
		public static event EventHandler LicenseCreated;

		/// <summary>
		/// Gets license owner.
		/// </summary>
		public abstract CompanyProfile CompanyProfile { get; }

		/// <summary>
		/// Gets starting date for license.
		/// </summary>
		[Indexed]
		public abstract DateTime ValidFrom { get; }

		/// <summary>
		/// Gets ending date for license.
		/// </summary>
		[Indexed]
		public abstract DateTime ValidTo { get; }

		/// <summary>
		/// Gets <b>true</b> if license is trial.
		/// </summary>
		public abstract Boolean Trial { get; }

		/// <summary>
		/// Gets <b>true</b> if license is requesting.
		/// </summary>
		public abstract Boolean Requesting { get; }

		/// <summary>
		/// Gets UUID.
		/// </summary>
		[Length(110)]
		public abstract String UniqueIdentifier { get; }

		/// <summary>
		/// Gets key.
		/// </summary>
		[Length(23), Indexed]
		public abstract String Key { get; }

		/// <summary>
		/// Gets <b>true</b> if license is valid.
		/// </summary>
		[Indexed]
		public abstract Boolean IsValid { get; }

		/// <inheritdoc/>
		public override DataObject SecurityParent {
			get {
				DataObject result;
				using (CreateSecurityDisabler())
					result = CompanyProfile ?? base.SecurityParent;
				return result;
			}
		}

		#region Construction

		/// <inheritdoc/>
		protected override void OnCreate()
		{
			// Only the parameterised overload may create a license, since CompanyProfile and the
			// other fields have no setters.
			throw new Exception("License.OnCreate() - use overload");
		}

		/// <summary>
		/// Invokes when the entity is being created.
		/// </summary>
		/// <param name="companyProfile"><see cref="CompanyProfile"/> which is owner for creating <see cref="License"/>.</param>
		/// <param name="validFrom">Starting date for license.</param>
		/// <param name="validTo">Ending date for license.</param>
		/// <param name="trial">If sets to <b>true</b> license will be trial.</param>
		/// <param name="requesting">If sets to <b>true</b> license will be requesting.</param>
		/// <param name="uniqueIdentifier">Unique identifier for license.</param>
		/// <param name="key">Key for license.</param>
		protected virtual void OnCreate(
			CompanyProfile companyProfile, DateTime validFrom, DateTime validTo,
			Boolean trial, Boolean requesting, String uniqueIdentifier, String key)
		{
			if (companyProfile == null)
				throw new ArgumentNullException("companyProfile");

			// The permission check comes after the null check, so a missing profile is reported
			// before any permission failure.
			Demand(AdministrationPermission.Value);

			SetProtectedProperty("CompanyProfile", companyProfile);
			SetProtectedProperty("ValidFrom", validFrom);
			SetProtectedProperty("ValidTo", validTo);
			SetProtectedProperty("Trial", trial);
			SetProtectedProperty("Requesting", requesting);
			SetProtectedProperty("UniqueIdentifier", uniqueIdentifier);
			// The key is stored upper-cased, so lookups on the indexed Key should compare
			// upper-cased values. A null key throws here.
			SetProtectedProperty("Key", key.ToUpper());
			// Runs an online check while the entity is still being created, so creation depends on
			// the online service being reachable.
			Validate();
		}

		/// <inheritdoc/>
		protected override void OnCreated()
		{
			// The event fires only after the surrounding transaction commits, so handlers never
			// see a license that was rolled back.
			if (LicenseCreated != null)
				Session.GetService<EventService>().FireEventAfterCommit(
					LicenseCreated, this, new EventArgs());
			base.OnCreated();
		}
		#endregion
		/// <summary>
		/// Determines whether the license is valid now.
		/// </summary>
		/// <returns><b>true</b> if the license is valid now; otherwise, <b>false</b>.</returns>
		public virtual Boolean IsValidNow()
		{
			// Both bounds count as valid on their own day. For example, ValidFrom and ValidTo both
			// set to today give true.
			return IsValidNowOrLater() && ValidFrom <= DateTime.Today;
		}

		/// <summary>
		/// Determines whether the license is now valid or is to be valid in the nearest future.
		/// </summary>
		/// <returns><b>true</b> if the license is now valid or is to be valid in the nearest future; otherwise, <b>false</b>.</returns>
		public virtual Boolean IsValidNowOrLater()
		{
			// IsValid is refreshed online on every call, so this result never comes from the
			// stored flag alone.
			Validate();
			return IsValid && ValidTo >= DateTime.Today;
		}

		/// <summary>
		/// Validates license synchronously.
		/// </summary>
		public virtual void Validate()
		{
			using (CreateSecurityDisabler()) {
				var onlineService = Session.GetService<OnlineService>();
				// Security is disabled because IsValid is a protected property. CompanyProfile
				// must be set, or GetLicenseIdentifier throws on null.
				SetProtectedProperty("IsValid", onlineService.IsLicenseKeyValid(Key, CompanyProfile.GetLicenseIdentifier()));
			}
		}

		/// <summary>
		/// Compares the current license with <b>license</b>, considering their validity.
		/// Being valid now is preferred over all other properties.
		/// Sets being not valid now is less prefered.
		/// Being trial (with proper validity dates) is the most less prefered.
		/// When both compared objects are valid, those with the later validity date is preferred.
		/// </summary>
		/// <param name="license">License compared with current.</param>
		/// <returns>Zero if the licenses are considered the same. A value greater than zero if the current license is less valid. A value lesser than zero if the current license is more valid.</returns>
		public virtual Int32 CompareTo(License license)
		{
			// A return of 1 ranks the current license higher, despite the doc text above. Trial
			// status is checked before validity, so a valid trial still loses to a non-trial that
			// is not valid now. Every IsValidNow call also runs a synchronous online key check.
			if (license.Trial && !Trial || !license.IsValidNow() && IsValidNow())
				return 1;
			if (!license.Trial && Trial || license.IsValidNow() && !IsValidNow())
				return -1;
			// Two licenses that are both not valid now tie, whatever their dates.
			if (!license.IsValidNow() && !IsValidNow())
				return 0;
			// Reached only when at least one license is valid now and both have the same trial
			// status. The later ValidTo ranks higher.
			return ValidTo.CompareTo(license.ValidTo);
		}
	}
	#endregion
}
