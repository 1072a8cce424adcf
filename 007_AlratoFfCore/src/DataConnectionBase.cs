/*
 * Opens a DataObjects.NET Domain over a database and brings its schema and content up to the
 * running assembly's version, while subclasses supply the storage-specific steps such as existence
 * checks, creation, backup, version reading and writing, and deletion. CreateDomain does the work.
 * It creates or verifies the database, configures the Domain, and compares the stored version with
 * the assembly version. It then resets the proxy assembly cache when needed, builds the schema and
 * runs data upgrades in a session. The DatabaseWasCreated and DatabaseWasUpdated flags set during
 * that run decide whether a backup happens, which UpdateMode applies, which status messages appear
 * and how failures are wrapped.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using DataObjects.NET;
using DataObjects.NET.Security;
using Permissions = DataObjects.NET.Security.Permissions;
using Alrato.Data;
using Alrato.Data.Entities;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Exceptions;
using Alrato.Ff.Core.Properties;
using Alrato.Ff.Core.Services;

namespace Alrato.Ff.Core
{
	/// <summary>
	/// Handles db connection. Keeps the connection open (one connection per instance).
	/// <para>Managed Domain and Session</para>
	/// </summary>
	public abstract class DataConnectionBase
	{
		#region private members

		private const string DATAOBJECTS_NET_PRODUCT_KEY = "<DATAOBJECTS_NET_PRODUCT_KEY>";
		/// <summary>
		/// Static, so shared by every instance; it is set to true only while CreateDomain runs
		/// UpgradeDatabase and back to false once that call returns.
		/// </summary>
		public static bool IsUpgrading; // = false;
		/// <summary>
		/// Used only to identify the database in the exceptions thrown from CreateDomain.
		/// </summary>
		protected abstract string DatabaseLocation { get; }

		#endregion

		#region public members

		/// <summary>
		/// builds db connection and starts upgrades if required
		/// </summary>
		public abstract void Build();

		/// <summary>
		/// gets the version where the current database is
		/// </summary>
		public abstract Version GetDatabaseVersion();

		/// <summary>
		/// updates database version entry
		/// </summary>
		protected abstract void UpdateDatabaseVersion();

		/// <summary>
		/// backups database
		/// </summary>
		protected abstract void BackupDatabase();

		/// <summary>
		/// deletes created database
		/// </summary>
		protected abstract void DeleteCreatedDatabase();

		/// <summary>
		/// checks if database exists
		/// </summary>
		/// <returns></returns>
		protected abstract bool DatabaseExists();

		/// <summary>
		/// creates database
		/// </summary>
		/// <returns></returns>
		protected abstract void CreateDatabase();

		/// <summary>
		/// ensures that the database is prepared for building and upgrading (creates tables etc.)
		/// </summary>
		protected abstract void EnsureDatabaseIsPrepared();

		/// <summary>
		/// gets string comparison where string constains unescaped quoted search text
		/// </summary>
		/// <returns>contains implementation</returns>
		public abstract string GetContainingSql(string unquotedSearchText);

		#endregion

		#region constructors

		protected DataConnectionBase(UpdateStatusHandler statusHandler)
		{
			// A null handler is replaced by a no-op, so StatusHandler.Invoke in CreateDomain needs
			// no null check.
			StatusHandler = statusHandler ?? new UpdateStatusHandler(DummyStatus);

			TempFolder = Path.Combine(Path.GetTempPath(), Resources.ProductName);
			AssemblyFolder = Path.Combine(TempFolder, "assemblies");
			VersionFile = Path.Combine(AssemblyFolder, CurrentVersion + ".version");
		}

		#endregion

		#region properties

		protected string VersionFile { get; private set; }
		public Domain Domain { get; set; }
		/// <summary>
		/// Both flags are written during CreateDomain and then read by the same run: they control
		/// backup, UpdateMode, status texts, the upgrade step and which exception wraps a failure.
		/// </summary>
		public bool DatabaseWasCreated { get; protected set; }
		public bool DatabaseWasUpdated { get; protected set; }
		public string TempFolder { get; private set; }
		public string DbConnectionString { get; protected set; }
		public string AssemblyFolder { get; private set; }
		protected UpdateStatusHandler StatusHandler { get; private set; }

		/// <summary>
		/// gets the current application version
		/// </summary>		
		public static Version CurrentVersion
		{
			get
			{
				// The version comes from the assembly that declares DataConnectionBase, not from a
				// derived class's assembly.
				return typeof (DataConnectionBase).Assembly.GetName().Version;
			}
		}

		#endregion

		#region private methods

		private static void DummyStatus(string status)
		{
			// do nothing
		}

		#endregion

		#region protected methods

		/// <summary>
		/// upgrades database managed by DataConnection automatically
		/// </summary>
		/// <param name="oldVersion">the version of the current database</param>
		/// <param name="s">current session</param>
		protected virtual void UpgradeDatabase(Version oldVersion, Session s)
		{
			// transaction needs to be in block, otherwise events will happen and database handling code will crash because database is not ready for it!
			if (oldVersion < new Version(5, 5))
			{
				// Each block commits as one transaction; any exception rolls it back and is
				// rethrown, and CreateDomain then wraps it in FailedToUpdateDatabaseException.
				var t = s.CreateTransactionController();
				try
				{
					var lookupService = s.GetService<LookupService>();
					if (oldVersion < new Version(5, 4))
					{
						// Reminder terms without a template get the first email template of their
						// owner, which the cast requires to be a CompanyProfile holding at least
						// one template.
						foreach (ReminderTerms reminder in s.CreateQuery("Select ReminderTerms Where {EmailTemplate} = 0").Execute())
							reminder.EmailTemplate = ((CompanyProfile)reminder.Owner).EmailTemplates[0];
						foreach (CompanyProfile p in s.GetService<OnlineService>().GetCompanyProfiles())
						{
							p.DocumentOptions.Language = lookupService.Language(s.Culture.Name);
							p.SalesDocumentOptions.RoundingMode = RoundingMode.None;
							p.EmailTemplates[0].Body = Alrato.Ff.Localization.Strings.DefaultEmailTemplateBody;
						}
						foreach (Document doc in s.CreateQuery("Select Document").Execute())
							doc.Language = doc.CompanyProfile.DocumentOptions.Language;
						// Sales documents are recalculated after every company profile's rounding
						// mode has been set to RoundingMode.None above.
						foreach (SalesDocument doc in s.CreateQuery("Select SalesDocument").Execute())
							doc.Calculate();
						// Quotes and sales orders without payment terms get a snapshot of the
						// terms resolved through their customer.
						foreach (Quote quote in s.CreateQuery("Select Quote Where {PaymentTerms} = 0").Execute())
							quote.PaymentTerms = quote.ResolveInvoiceSetting(quote.Customer, o => o.PaymentTerms).GetSnapshot();
						foreach (SalesOrder order in s.CreateQuery("Select SalesOrder Where {PaymentTerms} = 0").Execute())
							order.PaymentTerms = order.ResolveInvoiceSetting(order.Customer, o => o.PaymentTerms).GetSnapshot();
					}
					// Runs for every database older than 5.5, including those that also took the
					// 5.4 branch above.
					foreach (CompanyProfile p in s.GetService<OnlineService>().GetCompanyProfiles())
						p.BaseCurrency.SignBeforeNumber = true;
					t.Commit();
				}
				catch (Exception)
				{
					t.Rollback();
					throw;
				}
			}
			// Separate transaction, run after the 5.5 block has committed, for databases older
			// than 5.4.
			if (oldVersion < new Version(5, 4))
			{
				var t = s.CreateTransactionController();
				try
				{
					foreach (ReminderTerms reminder in s.CreateQuery("Select ReminderTerms Where {EmailTemplate} = 0").Execute())
						reminder.EmailTemplate = ((CompanyProfile)reminder.Owner).EmailTemplates[0];
					var lookupService = s.GetService<LookupService>();
					foreach (CompanyProfile p in s.GetService<OnlineService>().GetCompanyProfiles())
					{
						p.DocumentOptions.Language = lookupService.Language(s.Culture.Name);
						p.SalesDocumentOptions.RoundingMode = RoundingMode.None;
						p.EmailTemplates[0].Body = Alrato.Ff.Localization.Strings.DefaultEmailTemplateBody;
					}
					foreach (Document doc in s.CreateQuery("Select Document").Execute())
						doc.Language = doc.CompanyProfile.DocumentOptions.Language;
					foreach (SalesDocument doc in s.CreateQuery("Select SalesDocument").Execute())
						doc.Calculate();
					foreach (Quote quote in s.CreateQuery("Select Quote Where {PaymentTerms} = 0").Execute())
						quote.PaymentTerms = quote.ResolveInvoiceSetting(quote.Customer, o => o.PaymentTerms).GetSnapshot();
					foreach (SalesOrder order in s.CreateQuery("Select SalesOrder Where {PaymentTerms} = 0").Execute())
						order.PaymentTerms = order.ResolveInvoiceSetting(order.Customer, o => o.PaymentTerms).GetSnapshot();
					t.Commit();
				}
				catch (Exception)
				{
					t.Rollback();
					throw;
				}
			}
		}

		/// <summary>
		/// Attached to Domain.InitializeSystemObjects before the build. It makes sure the
		/// administrator and anonymous accounts exist as UserAccount objects and that a users role
		/// exists, then gives the administrator the administration permission and both roles.
		/// </summary>
		private static void InitSystemObjects(object sender, SessionEventArgs e)
		{
			Session session = e.Session;
			Domain domain = e.Domain;
			DataObject securityRoot = session.SystemObjects.SecurityRoot;

			var administratorUser = session.SystemObjects.AdministratorUser as UserAccount;
			var anonymousUser = session.SystemObjects.AnonymousUser as UserAccount;
			Role administratorsRole = session.SystemObjects.AdministratorsRole;
			Role usersRole = session.SystemObjects.UsersRole;

			// "as UserAccount" also yields null when the stored object has another type, and in
			// that case the existing object is removed before a replacement is created under the
			// same system name.
			if (administratorUser == null)
			{
				if (session.SystemObjects.AdministratorUser != null)
					session.SystemObjects.AdministratorUser.Remove();
				administratorUser = (UserAccount) session.CreateObject(typeof (UserAccount),
				                                                       domain.SystemObjectNames.AdministratorUserName);
				administratorUser.SetPassword("password", HashingMethod.MD5);
			}
			if (anonymousUser == null)
			{
				if (session.SystemObjects.AnonymousUser != null)
					session.SystemObjects.AnonymousUser.Remove();
				anonymousUser = (UserAccount) session.CreateObject(typeof (UserAccount), domain.SystemObjectNames.AnonymousUserName);
				anonymousUser.SetPassword(string.Empty, HashingMethod.MD5);
			}
			if (usersRole == null)
				usersRole = (Role) session.CreateObject(typeof (Role), domain.SystemObjectNames.UsersRoleName);

			// Any explicit denial of the administration permission is cleared before it is
			// allowed.
			securityRoot.Permissions.RemoveDenied(administratorUser, Permissions.AdministrationPermission.Value);
			securityRoot.Permissions.Allow(administratorUser, Permissions.AdministrationPermission.Value);

			if (!administratorUser.Roles.Contains(administratorsRole))
				administratorUser.Roles.Add(administratorsRole);
			if (!administratorUser.Roles.Contains(usersRole))
				administratorUser.Roles.Add(usersRole);
			// Cached system objects are invalidated so later reads see the accounts and role
			// created or replaced here.
			session.SystemObjects.InvalidateCachedSystemObjects();
		}

		/// <summary>
		/// The call order matters: the database must exist and be prepared before the Domain is
		/// built. The version is read before the build so UpgradeDatabase later gets the old
		/// version, and the new version entry is written only after Build succeeds.
		/// </summary>
		protected void CreateDomain(string connectionUrl, bool createDatabaseIfNotExists)
		{
			try
			{
				// When the database is missing and creation is not allowed,
				// DatabaseDoesNotExistException is thrown; its own catch rethrows it unwrapped.
				if (!DatabaseExists())
				{
					if (createDatabaseIfNotExists)
					{
						CreateDatabase();
						// The flag is set right after CreateDatabase, so a failure in
						// EnsureDatabaseIsPrepared or in any later step makes the catch delete the
						// new database.
						DatabaseWasCreated = true;
						EnsureDatabaseIsPrepared();
					}
					else
						throw new DatabaseDoesNotExistException(DatabaseLocation);
				}
				if (!DatabaseWasCreated)
					StatusHandler.Invoke(Resources.InitDatabaseConnection);
				Domain = new Domain(connectionUrl, DATAOBJECTS_NET_PRODUCT_KEY)
					{
						SecurityMode = DomainSecurityMode.ObjectSecurity | DomainSecurityMode.OperationSecurity,
						SessionSecurityOptions =
							SessionSecurityOptions.CheckConnectionState | SessionSecurityOptions.RequireExplicitLogin |
							SessionSecurityOptions.VerifyPermissions | SessionSecurityOptions.ItemSecurityDisable,
						IdentifierPrefix = "ff"
					};
				Domain.RegisterCulture(new Culture("en", "English", CultureInfo.GetCultureInfo("en-GB")));
				Domain.RegisterCulture(new Culture("de", "German", CultureInfo.GetCultureInfo("de-DE")));
				Domain.RegisterCulture(new Culture("es", "Spanish", CultureInfo.GetCultureInfo("es-ES")));
				// English becomes the default culture, which EntityBase.GetDefaultCulture returns
				// for translation fallbacks.
				Domain.Cultures["en"].Default = true;

				Domain.ThreadedBuildExecution = true;
				Domain.DatabaseOptions = DomainDatabaseOptions.NamesDefaultToLower | DomainDatabaseOptions.ColumnsWithAnsiStrings |
				                         DomainDatabaseOptions.PrimaryKeyAsPrimaryIndex;
				Domain.RegisterTypes("Alrato.Ff.Core");
				Domain.RegisterServices("Alrato.Ff.Core");

				// Register Data, Security and some utility operations:
				Initialize.RegisterQuery(Domain);
				Initialize.RegisterQueryNavigator(Domain);
				Initialize.RegisterSecurity(Domain);
				Initialize.RegisterEventService(Domain);
				Initialize.RegisterFilterService(Domain);

				Domain.TransactionalUpdate = true;
				// The handler must be attached before Domain.Build so system objects are set up
				// during the build.
				Domain.InitializeSystemObjects += InitSystemObjects;

				Domain.ProxyAssemblyCacheFolder = AssemblyFolder;
				Version currentDbVersion = GetDatabaseVersion();
				Version appVersion = CurrentVersion;
				// A newer database is rejected, for example 5.6 against an application at 5.5,
				// unless either build number is 60001.
				if (currentDbVersion > appVersion && currentDbVersion.Build != 60001 && appVersion.Build != 60001)
					throw new DatabaseIsNewerThanApplicationException(DatabaseLocation, currentDbVersion.ToString(),
					                                                  appVersion.ToString());
				// Any difference counts as an update, so an older database is upgraded and
				// UpdateMode allows schema changes.
				DatabaseWasUpdated = currentDbVersion != appVersion;

				// Only an existing database is backed up before it is altered, since a freshly
				// created one holds nothing to keep.
				if (DatabaseWasUpdated && !DatabaseWasCreated)
					BackupDatabase();
				// A missing marker for the current version discards the whole assembly cache
				// folder, including proxies from any other version, and leaves only an empty
				// marker file.
				if (!File.Exists(VersionFile))
				{
					if (Directory.Exists(AssemblyFolder))
						Directory.Delete(AssemblyFolder, true);
					Directory.CreateDirectory(AssemblyFolder);
					File.Create(VersionFile).Close();
				}

				if (!DatabaseWasCreated)
					StatusHandler.Invoke(DatabaseWasUpdated ? Resources.UpgradingDatabase : Resources.OpeningDatabase);
				OnBeforeBuildDomain();
				Domain.DebugInfoOutputFolder = null;
				// UpdateMode is read here, so the schema is altered only when the versions differ.
				Domain.Build(UpdateMode);
				if (DatabaseWasUpdated)
					UpdateDatabaseVersion();
				else
					StatusHandler.Invoke(Resources.InitDatabaseContent);

				Session session = Domain.CreateSession();
				// The thread's culture and UI culture follow the session culture, which is the
				// Domain default unless a subclass changes it.
				Thread.CurrentThread.CurrentCulture = session.Culture.Info;
				Thread.CurrentThread.CurrentUICulture = session.Culture.Info;

				// Both security services are requested from the session and the returned instances
				// are not kept.
				session.GetService<Alrato.Data.Services.SecurityService>();
				session.GetService<Services.SecurityService>();

				// Essential objects are ensured for new and changed databases before
				// UpgradeDatabase runs, so the upgrade can rely on them.
				if (DatabaseWasUpdated || DatabaseWasCreated)
					session.GetService<LocalizationService>().EnsureEssentialObjectsAreCreated();
				// Data upgrades run only for an existing database, with the version read before
				// the schema build.
				if (!DatabaseWasCreated && DatabaseWasUpdated)
				{
					IsUpgrading = true;
					UpgradeDatabase(currentDbVersion, session);
					IsUpgrading = false;
				}

				session.Dispose();
			}
			catch (DatabaseIsNewerThanApplicationException)
			{
				throw;
			}
			catch (DatabaseDoesNotExistException)
			{
				throw;
			}
			catch (Exception exception)
			{
				// If this run created the database, it tries to delete it and ignores any error
				// from that, then throws FailedToCreateDatabaseException; otherwise it throws
				// FailedToUpdateDatabaseException, and both carry the original exception.
				if (DatabaseWasCreated)
				{
					try
					{
						DeleteCreatedDatabase();
					}
					catch
					{
						// ignored
					}
					throw new FailedToCreateDatabaseException(DatabaseLocation, exception);
				}
				throw new FailedToUpdateDatabaseException(DatabaseLocation, exception);
			}
		}

		/// <summary>
		/// gets called before the DataObject-Domain gets initialized and built
		/// </summary>
		protected virtual void OnBeforeBuildDomain()
		{
		}

		/// <summary>
		/// gets the domain update mode specified for this instance
		/// </summary>
		protected virtual DomainUpdateMode UpdateMode
		{
			// An unchanged version builds with DomainUpdateMode.None, so the schema is left
			// untouched.
			get { return DatabaseWasUpdated ? DomainUpdateMode.AlterSchemaDeleteIncompatible : DomainUpdateMode.None; }
		}

		#endregion

		/// <summary>
		/// The default handles nothing: it returns false with no exit request and an empty message,
		/// and derived classes override it to claim exceptions.
		/// </summary>
		public virtual bool HandleException(Exception exception, out bool requiresApplicationToExit, out string message)
		{
            requiresApplicationToExit = false;
            message = string.Empty;
		    return false;
		}
	}
}
