/*
 * Opens, creates and upgrades the application's database through a DataObjects.NET Domain.
 * CreateDomain is the main path: it checks that the database exists and creates it when allowed,
 * then configures the Domain. It compares the stored version with the executing assembly's
 * version, backs up before an upgrade, builds the Domain and records the new version. Finally it
 * runs UpgradeDatabase in a session, which applies version-gated data migrations, each in its own
 * transaction. Derived classes supply the storage-specific steps: existence checks, version
 * storage, backup, restore and deletion. The static IsUpdating and IsUpgrading flags mark the
 * build and migration phases, and CreateDomain's failure handler reads them to decide whether to
 * restore the backup.
 */
namespace Alrato.Ff.Core
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Threading;
	using System.Web.Services;
	using AutoUpgrade;
	using Alrato.Data;
	using Alrato.Data.Entities;
	using Alrato.Data.Fprm;
	using Alrato.Data.Services;
	using Alrato.Ff.Core.Entities;
	using Alrato.Ff.Core.Exceptions;
	using Alrato.Ff.Core.Services;
	using Alrato.Ff.Localization;
	using Alrato.Ff.Migrate;
	using DataObjects.NET;
	using DataObjects.NET.Collections;
	using DataObjects.NET.Exceptions;
	using DataObjects.NET.Internals;
	using DataObjects.NET.Security;
	using Strings = Alrato.Ff.Localization.Strings;

	/// <summary>
	/// Derived classes implement the abstract storage operations and call CreateDomain.
	/// CreateDomain fills in Domain, DatabaseWasCreated and DatabaseWasUpdated, which the rest of
	/// the class reads.
	/// </summary>
	public abstract class DataConnectionBase
	{
		// Fields
		public static bool IsUpdating;
		/// <summary>
		/// Static, so it is shared by every connection in the process. It is true only while
		/// UpgradeDatabase runs inside CreateDomain, and the failure handler checks it with
		/// IsUpdating before restoring the pre-upgrade backup.
		/// </summary>
		public static bool IsUpgrading;
        /// <summary>
        /// Consulted only when an existing database needs an upgrade and SupportsBackup is false.
        /// Returning true aborts with an OperationCanceledException. When it is null, no question
        /// is asked and the upgrade goes ahead.
        /// </summary>
        public Predicate<DataConnectionBase> AskUserToBackupDBBeforeUpgrade;
        /// <summary>
        /// Receives the folder the delivery terms files were moved to when they could not be
        /// written back into the database during an upgrade from before 5.7.15. It may be null, in
        /// which case no one is told.
        /// </summary>
        public Action<string> WarnUserThatDeliveryTermsHaveBeenTruncated;

        /// <summary>
        /// CreateDomain parses this into the Domain's Guid, so it must stay a valid GUID string.
        /// </summary>
        public static string DomainGuid = "67965C69-34EC-4382-B4BE-713332EBD691";
		/// <summary>
		/// Backing field for VersionFile, set once in the constructor.
		/// </summary>
		private string _versionFile;

		// Properties
		protected string VersionFile
		{
			get
			{
				return _versionFile;
			}
			private set { _versionFile = value; }
		}

		/// <summary>
		/// Replaced by a new Domain on each CreateDomain call, and null until the first call.
		/// </summary>
		public Domain Domain { get; set; }

		/// <summary>
		/// Set only when CreateDomain had to create the database. It suppresses some status
		/// messages, the backup and the data migrations, and on failure it makes the handler delete
		/// the new database.
		/// </summary>
		public bool DatabaseWasCreated { get; protected set; }

		/// <summary>
		/// True when the stored version differs from CurrentVersion and neither version has build
		/// number 60001. It drives UpdateMode, the backup, OnBeforeBuildDomain and UpgradeDatabase.
		/// </summary>
		public bool DatabaseWasUpdated { get; protected set; }

		public string TempFolder { get; private set; }

		public string ConnectionString { get; protected set; }

		/// <summary>
		/// Used as the Domain's proxy assembly cache. CreateDomain deletes and recreates it
		/// whenever the marker file for the running version is missing.
		/// </summary>
		public string AssemblyFolder { get; private set; }
		/// <summary>
		/// Never null after construction, so callers invoke it without checks.
		/// </summary>
		protected UpdateStatusHandler StatusHandler { get; private set; }

		/// <summary>
		/// Must be set before CreateDomain whenever an upgrade from before 5.7.3 or 5.7.15 can
		/// occur, because OnBeforeBuildDomain and UpgradeDatabaseV5_7 call it directly.
		/// </summary>
		public UpgradeHelperBase UpgradeHelper { get; set; }

		public static Version CurrentVersion
		{
			get
			{
				// This is the version of the assembly holding this class, and CreateDomain
				// compares the stored database version against it.
				return Assembly.GetExecutingAssembly().GetName().Version;
			}
		}

		// Constructors
		protected DataConnectionBase(UpdateStatusHandler statusHandler)
		{
			// A missing handler becomes a no-op, so later status reports need no null checks.
			this.StatusHandler = statusHandler ?? new UpdateStatusHandler(DummyStatus);
			this.TempFolder = Path.Combine(Path.GetTempPath(), Strings.ProductName);
			this.AssemblyFolder = Path.Combine(this.TempFolder, "assemblies");
			this.VersionFile = Path.Combine(this.AssemblyFolder, CurrentVersion + ".version");
		}

		// Methods
		public abstract string GetBackupFolderFullPath(string backupFolder);
		/// <summary>
		/// No-op status sink used when the constructor receives no handler.
		/// </summary>
		private static void DummyStatus(string status) { }

		public abstract void Build();

		/// <summary>
		/// CreateDomain calls these three in order: the existence check, then creation and
		/// preparation only when the database is missing and creation is allowed.
		/// </summary>
		protected abstract bool DatabaseExists();
		protected abstract void CreateDatabase();
		protected abstract void EnsureDatabaseIsPrepared();

		/// <summary>
		/// Runs in the session CreateDomain opens after the Domain is built, and only for existing
		/// databases whose version changed. The 5.7-era steps run only below 5.8. The
		/// cancellation-note and payment-report steps run on every upgrade but act only on profiles
		/// still lacking those options, so repeating them changes nothing.
		/// </summary>
		protected virtual void UpgradeDatabase(Version oldVersion, Session s)
		{
			if (oldVersion < new Version(5, 8))
			{
				this.UpgradeDatabaseV5_7(oldVersion, s);
			}
			this.UpgradeDatabaseV5_8_Gobd(s);
			this.UpgradeDatabaseForPaymentReports(s);

			if (oldVersion < new Version(5, 8, 1))
			{
				// All profiles share one transaction. Any exception rolls it back and is rethrown
				// so that CreateDomain's handler can wrap it and attempt a restore.
				var transactionController = s.CreateTransactionController();
				try
				{
					foreach (CompanyProfile current in s.GetService<OnlineService>().GetCompanyProfiles())
					{
						// Profiles in gross VAT mode always get the advanced price list settings.
						if (current.SalesDocumentOptions.VatModeResolved == VatMode.Gross)
						{
							current.SalesDocumentOptions.ShowAdvancedSettingsInProductPriceList = true;
						}
						else
						{
                            // For other modes the setting is turned on only if some price in any
                            // price list has a gross unit price, or belongs to a product whose
                            // unit cost is gross. The scan stops at the first price list with such
                            // a price.
                            bool flag = false;
                            foreach (PriceList p in current.PriceLists)
                            {
                                if (p.Prices.Any(productPrice => productPrice.UnitPriceIsGross || productPrice.Product.UnitCostIsGross))
                                {
                                    flag = true;
                                    break;
                                }
							}
							current.SalesDocumentOptions.ShowAdvancedSettingsInProductPriceList = flag;
						}
						// Set on every profile, whatever its VAT mode.
						current.DocumentOptions.PreferredSendMethod = "[Email]";
					}
					transactionController.Commit();
				}
				catch (Exception)
				{
					transactionController.Rollback();
					throw;
				}
			}
		}

		/// <summary>
		/// Each block targets one version threshold and commits its own transaction, in ascending
		/// order so that later blocks see earlier changes. An upgrade from 5.5, for example, skips
		/// the 5.4 block but runs those for 5.6, 5.7, 5.7.11, 5.7.12 and 5.7.15. If a later block
		/// fails, the blocks before it stay committed.
		/// </summary>
		protected virtual void UpgradeDatabaseV5_7(Version oldVersion, Session s)
		{
			if (oldVersion < new Version(5, 4))
			{
				TransactionController transactionController = s.CreateTransactionController();
				try
				{
					// Reminder terms without an email template get their owner's first template.
					// The cast and index need the owner to be a CompanyProfile with at least one
					// template; otherwise the block throws and rolls back.
					foreach (ReminderTerms current in s.CreateQuery("Select ReminderTerms Where {EmailTemplate} = 0").Execute())
					{
						current.EmailTemplate = ((CompanyProfile)current.Owner).EmailTemplates[0];
					}
					LookupService lookupService = s.GetService<LookupService>();
					foreach (CompanyProfile current2 in s.GetService<OnlineService>().GetCompanyProfiles())
					{
						// The profile language comes from the session's culture name.
						current2.DocumentOptions.Language = lookupService.Language(s.Culture.Name);
						current2.SalesDocumentOptions.RoundingMode = RoundingMode.None;
					}
					// Documents copy their profile's language, so this loop has to follow the
					// profile loop above.
					foreach (Document document in s.CreateQuery("Select Document").Execute())
					{
						document.Language = document.CompanyProfile.DocumentOptions.Language;
					}
					foreach (SalesDocument salesDocument in s.CreateQuery("Select SalesDocument").Execute())
					{
						// Sales documents are recalculated after every profile's rounding mode has
						// been set to None.
						salesDocument.Calculate();
					}
					foreach (Quote quote in s.CreateQuery("Select Quote Where {PaymentTerms} = 0").Execute())
					{
						// Quotes and sales orders without payment terms get a snapshot of the
						// terms resolved for their customer through InvoiceOptions.
						quote.PaymentTerms = quote.ResolveInvoiceSetting<PaymentTerms>(quote.Customer, (InvoiceOptions o) => o.PaymentTerms).GetSnapshot();
					}
					foreach (SalesOrder salesOrder in s.CreateQuery("Select SalesOrder Where {PaymentTerms} = 0").Execute())
					{
						salesOrder.PaymentTerms = salesOrder.ResolveInvoiceSetting<PaymentTerms>(salesOrder.Customer, (InvoiceOptions o) => o.PaymentTerms).GetSnapshot();
					}
					transactionController.Commit();
				}
				catch (Exception)
				{
					transactionController.Rollback();
					throw;
				}
			}
			if (oldVersion < new Version(5, 6))
			{
				TransactionController transactionController2 = s.CreateTransactionController();
				try
				{
                    // Iterates with an explicit enumerator and disposes it in finally, which is
                    // what a foreach over the result would do.
                    IEnumerator enumerator5 = s.CreateQuery("Select ItemsDocumentLayout").Execute().GetEnumerator();
					try
					{
						while (enumerator5.MoveNext())
						{
							ItemsDocumentLayout itemsDocumentLayout = (ItemsDocumentLayout)enumerator5.Current;
							// Only layouts with no BasedOn are changed. VAT, position and discount
							// printing are turned off, product code printing is turned off only if
							// still unset, and quantity, unit, total and the handle flags are
							// turned on.
							if (itemsDocumentLayout.BasedOn == null)
							{
								itemsDocumentLayout.PrintVat = (itemsDocumentLayout.PrintProductPosition = (itemsDocumentLayout.PrintDiscount = new bool?(false)));
								if (!itemsDocumentLayout.PrintProductCode.HasValue)
								{
									itemsDocumentLayout.PrintProductCode = new bool?(false);
								}
								itemsDocumentLayout.PrintProductQuantity = (itemsDocumentLayout.PrintProductUnit = (itemsDocumentLayout.PrintTotal = (itemsDocumentLayout.HandleDiscount = (itemsDocumentLayout.HandleVat = (itemsDocumentLayout.HandleDate = new bool?(true))))));
							}
						}
					}
					finally
					{
                        IDisposable disposable = enumerator5 as IDisposable;
                        if (disposable != null)
						{
							disposable.Dispose();
						}
					}
                    IEnumerator enumerator6 = s.CreateQuery("Select DocumentLayout").Execute().GetEnumerator();
					try
					{
						while (enumerator6.MoveNext())
						{
							DocumentLayout documentLayout = (DocumentLayout)enumerator6.Current;
							// Only template fields that are already set are reset to "DEF"; null
							// fields stay null.
							if (documentLayout.Template != null)
							{
								documentLayout.Template = "DEF";
							}
							if (documentLayout.PageHeaderTemplate != null)
							{
								documentLayout.PageHeaderTemplate = "DEF";
							}
							if (documentLayout.StyleSheet != null)
							{
								documentLayout.StyleSheet = "DEF";
							}
						}
					}
					finally
					{
                        IDisposable disposable2 = enumerator6 as IDisposable;
                        if (disposable2 != null)
						{
							disposable2.Dispose();
						}
					}
					transactionController2.Commit();
				}
				catch (Exception)
				{
					transactionController2.Rollback();
					throw;
				}
			}
			if (oldVersion < new Version(5, 7))
			{
				TransactionController transactionController3 = s.CreateTransactionController();
				try
				{
                    // Root layouts keep existing background image and skew values and fill only
                    // the unset ones. HandleDate and HandleUnit are forced on.
                    IEnumerator enumerator7 = s.CreateQuery("Select ItemsDocumentLayout Where {BasedOn} is null").Execute().GetEnumerator();
					try
					{
						while (enumerator7.MoveNext())
						{
							ItemsDocumentLayout itemsDocumentLayout2 = (ItemsDocumentLayout)enumerator7.Current;
							if (!itemsDocumentLayout2.PrintBackgroundImage.HasValue)
							{
								itemsDocumentLayout2.PrintBackgroundImage = new bool?(false);
							}
							if (!itemsDocumentLayout2.SkewX.HasValue)
							{
								itemsDocumentLayout2.SkewX = new float?(0f);
							}
							if (!itemsDocumentLayout2.SkewY.HasValue)
							{
								itemsDocumentLayout2.SkewY = new float?(0f);
							}
							itemsDocumentLayout2.HandleDate = new bool?(true);
							itemsDocumentLayout2.HandleUnit = new bool?(true);
						}
					}
					finally
					{
                        IDisposable disposable3 = enumerator7 as IDisposable;
                        if (disposable3 != null)
						{
							disposable3.Dispose();
						}
					}
                    // A VAT code without a label takes its name as the label.
                    IEnumerator enumerator8 = s.CreateQuery("Select VatCode Order By {Name}").Execute().GetEnumerator();
					try
					{
						while (enumerator8.MoveNext())
						{
							VatCode vatCode = (VatCode)enumerator8.Current;
							if (vatCode.Label == null)
							{
								vatCode.Label = vatCode.Name;
							}
						}
					}
					finally
					{
                        IDisposable disposable4 = enumerator8 as IDisposable;
                        if (disposable4 != null)
						{
							disposable4.Dispose();
						}
					}
					transactionController3.Commit();
				}
				catch (Exception)
				{
					transactionController3.Rollback();
					throw;
				}
			}
            if (oldVersion < new Version(5, 7, 11))
            {
                var transactionController = s.CreateTransactionController();
                try
                {
                    // Every currency is updated before the customer and account changes in the
                    // same transaction.
                    foreach (Currency currency in s.CreateQuery("Select Currency").Execute())
                    {
                        currency.Update();
                    }
                    IEnumerator enumerator2 = s.CreateQuery("Select Customer").Execute().GetEnumerator();
                    try
					{
                        while (enumerator2.MoveNext())
						{
							Customer customer = (Customer)enumerator2.Current;
							// Customer email addresses still carrying the default localized name
							// are renamed to the customer's name.
							foreach (EmailAddress current in customer.EmailAddresses)
							{
                                if (current.Name.Equals(Strings.DefaultEmailAddressName))
								{
									current.Name = customer.Name;
								}
							}
						}
					}
					finally
					{
                        IDisposable disposable = enumerator2 as IDisposable;
                        if (disposable != null)
						{
							disposable.Dispose();
						}
					}
                    // For each account entry whose AccountStatus equals 2, the closed entries are
                    // balanced by AddCorrectionIfSumNotEqualToZero before they are handed to
                    // AccountService.
                    IEnumerator enumerator3 = s.CreateQuery("SELECT IAccountEntry WHERE {AccountStatus} = 2").Execute().GetEnumerator();
                    try
					{
                        while (enumerator3.MoveNext())
                        {
                            IAccountEntry accountEntry = (IAccountEntry)enumerator3.Current;
                            AccountService accountService = s.GetService<AccountService>();
                            AddCorrectionIfSumNotEqualToZero(s, accountEntry);
                            accountService.UpgradeClosedEntriesDuringUpgrade(accountEntry.ClosingEntry.ClosedEntries);
						}
					}
					finally
					{
                        IDisposable disposable2 = enumerator3 as IDisposable;
                        if (disposable2 != null)
						{
							disposable2.Dispose();
						}
					}
					transactionController.Commit();
				}
				catch (Exception)
				{
					transactionController.Rollback();
					throw;
				}
			}
			if (oldVersion < new Version(5, 7, 12))
			{
                var transactionController = s.CreateTransactionController();
                try
                {
                    // Adds a profile's default reminder terms to its reminder terms collection
                    // when they are not already in it.
                    foreach (CompanyProfile c in s.GetService<OnlineService>().GetCompanyProfiles())
                        if (!c.ReminderTerms.Contains(c.DefaultReminderTerms))
                            c.ReminderTerms.Add(c.DefaultReminderTerms);

					transactionController.Commit();
				}
                catch
                {
                    transactionController.Rollback();
                    throw;
                }
            }

		    if (oldVersion < new Version(5, 7, 15))
		    {
                var transactionController = s.CreateTransactionController();
                bool delTermsUpgraded;
		        try
		        {
		            // RestoreDeliveryTermsTextInDatabase runs in its own committed transaction.
		            // Its false result leads to the file handling below, which is not part of any
		            // transaction.
		            delTermsUpgraded = UpgradeHelper.RestoreDeliveryTermsTextInDatabase(s);
		            transactionController.Commit();
		        }
		        catch (Exception)
		        {
		            transactionController.Rollback();
		            throw;
		        }

		        // Files matching DeliveryTerms_*_??.txt move from the upgrade folder to a folder
		        // under the user's Personal folder, which is created if needed. File.Move throws
		        // when a file with that name already exists there, and that fails the upgrade. The
		        // upgrade folder is deleted only if it ends up empty, and the callback is told the
		        // target path.
		        if(!delTermsUpgraded)
		        {
                    // move the saved delivery terms files to Personal\Galsarix\UpgradeDeliveryTerms
                    var dir = UpgradeHelper.GetUpgradeFolder(checkPath: false);
                    var target = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), @"Galsarix\UpgradeDeliveryTerms");
                    if (!Directory.Exists(target)) Directory.CreateDirectory(target);

                    foreach (var file in Directory.GetFiles(dir, "DeliveryTerms_*_??.txt"))
                    {
                        var fi = new FileInfo(file);
                        File.Move(file, Path.Combine(target, fi.Name));
                    }

                    UpgradeHelperBase.DeleteFolderIfEmpty(dir);

                    if (WarnUserThatDeliveryTermsHaveBeenTruncated != null)
                        WarnUserThatDeliveryTermsHaveBeenTruncated(target);
		        }

                transactionController = s.CreateTransactionController();
                try
                {
                    // This block only runs below 5.7.15, so the copy menu is switched on only for
                    // databases whose stored version is above 5.7.13 and below 5.7.15.
                    if (oldVersion > new Version(5, 7, 13))
                        foreach (var c in s.GetService<OnlineService>().GetCompanyProfiles())
                            c.InvoiceOptions.ShowCopyMenu = true;

                    transactionController.Commit();
                }
                catch
                {
                    transactionController.Rollback();
                    throw;
                }
            }            
        }

		/// <summary>
		/// Runs on every upgrade but only creates cancellation note settings for profiles whose
		/// CancellationNoteOptions is still null. DocumentLayouts[0] is read for every profile, so
		/// each profile needs at least one document layout, even one that was migrated earlier.
		/// </summary>
		protected virtual void UpgradeDatabaseV5_8_Gobd(Session s)
		{
			TransactionController transactionController = s.CreateTransactionController();
			try
			{
				LookupService lookupService = s.GetService<LookupService>();
				CreationService creationService = s.GetService<CreationService>();
				foreach (CompanyProfile current in s.GetService<OnlineService>().GetCompanyProfiles())
				{
					DocumentLayout documentLayout = current.DocumentLayouts[0];
					if (current.CancellationNoteOptions == null)
					{
						CancellationNoteLayout cancellationNoteLayout = creationService.CancellationNoteLayout(current.CancellationNoteLayouts, documentLayout, Strings.DefaultCancellationNoteLayoutSettingsName);
						CancellationNoteOptions cancellationNoteOptions = creationService.CancellationNoteOptions(current);
						// Cancellation notes take the profile's invoice number series rather than
						// a series of their own.
						cancellationNoteOptions.NumberSeries = lookupService.NumberSeries(current, NumberSeriesType.Invoice);
						cancellationNoteOptions.Layout = cancellationNoteLayout;
						cancellationNoteOptions.EmailTemplate = creationService.EmailTemplate(current.EmailTemplates, Strings.DefaultEmailTemplateName, Strings.DefaultEmailTemplateSubject, Strings.DefaultEmailTemplateBody);
						cancellationNoteOptions.Message1 = string.Empty;
						cancellationNoteOptions.Message2 = string.Empty;
						cancellationNoteOptions.Message3 = string.Empty;
                        cancellationNoteOptions.CancellationNoteTitle = Strings.cancellationNoteTitle1;
						current.CancellationNoteOptions = cancellationNoteOptions;
						QueryResult queryResult = lookupService.Customers(current);
						foreach (Customer customer in queryResult)
						{
							// Each customer gets options derived from the profile's new options,
							// and the profile's existing cancellation notes are moved onto the new
							// layout with the default title.
							customer.CancellationNoteOptions = creationService.CancellationNoteOptions(customer, cancellationNoteOptions);
                            customer.CancellationNoteOptions.CancellationNoteTitle = Strings.cancellationNoteTitle1;
						}
                        QueryResult queryResult2 = lookupService.CancellationNotes(current);
						foreach (CancellationNote cancellationNote in queryResult2)
						{
							cancellationNote.DocumentLayout = cancellationNoteLayout;
                            cancellationNote.CancellationNoteTitle = Strings.cancellationNoteTitle1;
						}
					}
				}
				transactionController.Commit();
			}
			catch (Exception)
			{
				transactionController.Rollback();
				throw;
			}
		}

		/// <summary>
		/// Follows the same pattern as the cancellation-note step, for payments. It runs on every
		/// upgrade but acts only where PaymentOptions is null, uses the payment number series, and
		/// points the new layout's templates at "DEF".
		/// </summary>
		protected virtual void UpgradeDatabaseForPaymentReports(Session s)
		{
			TransactionController transactionController = s.CreateTransactionController();
			try
			{
				LookupService lookupService = s.GetService<LookupService>();
				CreationService creationService = s.GetService<CreationService>();
				foreach (CompanyProfile current in s.GetService<OnlineService>().GetCompanyProfiles())
				{
					DocumentLayout documentLayout = current.DocumentLayouts[0];
					if (current.PaymentOptions == null)
					{
						PaymentLayout paymentLayout = creationService.PaymentLayout(current.PaymentLayouts, documentLayout, Strings.DefaultPaymentLayoutSettingsName);
						paymentLayout.Template = "DEF";
						paymentLayout.PageHeaderTemplate = "DEF";
						paymentLayout.StyleSheet = "DEF";
						PaymentOptions paymentOptions = creationService.PaymentOptions(current);
						paymentOptions.NumberSeries = lookupService.NumberSeries(current, NumberSeriesType.Payment);
						paymentOptions.Layout = paymentLayout;
						paymentOptions.EmailTemplate = creationService.EmailTemplate(current.EmailTemplates, Strings.DefaultEmailTemplateName, Strings.DefaultEmailTemplateSubject, Strings.DefaultEmailTemplateBody);
						paymentOptions.Message1 = string.Empty;
						paymentOptions.Message2 = string.Empty;
						paymentOptions.Message3 = string.Empty;
						current.PaymentOptions = paymentOptions;
						QueryResult queryResult = lookupService.Customers(current);
						foreach (Customer customer in queryResult)
						{
							customer.PaymentOptions = creationService.PaymentOptions(customer, paymentOptions);
						}
						QueryResult queryResult2 = lookupService.Payments(current);
						foreach (Payment payment in queryResult2)
						{
							// Payments without a receipt get a new one, and both branches attach
							// the new payment layout to the receipt.
							if (payment.PaymentReceipt == null)
							{
								payment.PaymentReceipt = creationService.PaymentReceipt(payment);
								payment.PaymentReceipt.DocumentLayout = paymentLayout;
							}
							else
							{
								payment.PaymentReceipt.DocumentLayout = paymentLayout;
							}
						}
					}
				}
				transactionController.Commit();
			}
			catch (Exception)
			{
				transactionController.Rollback();
				throw;
			}
		}
        
		/// <summary>
		/// Adds up the outstanding amounts of the entry's closed entries, each rounded to 4
		/// decimals, and books a correction for any remainder. For example, 10.00001 and -10 round
		/// to 10.0000 and -10.0000, which sum to 0, so nothing is added. With 10.5 and -10 the sum
		/// is 0.5, so a correction is created.
		/// </summary>
		private static void AddCorrectionIfSumNotEqualToZero(Session session, IAccountEntry accountEntry)
		{
			decimal amount = 0;
			foreach (IAccountEntry closedEntry in accountEntry.ClosingEntry.ClosedEntries)
			{
				amount += Math.Round(closedEntry.OutstandingAmount, 4);
			}
			if (amount != 0)
			{
				var cs = session.GetService<CreationService>();
                var correction = cs.Correction(accountEntry.Customer, amount);
                // The correction is linked to the entry by two transfers of opposite sign, using
                // the correction's own Amount, and is then closed by the entry.
                accountEntry.AddTransfer(accountEntry, correction, correction.Amount);
                correction.AddTransfer(correction, accountEntry, -correction.Amount);
				correction.SetClosingItem(accountEntry);
			}
		}
        
		/// <summary>
		/// Handler for the Domain's InitializeSystemObjects event, registered in CreateDomain
		/// before the build. It makes sure the administrator and anonymous users are UserAccount
		/// objects, replacing system users of any other type, and creates the users role if it is
		/// missing.
		/// </summary>
		private static void InitSystemObjects(object sender, SessionEventArgs e)
		{
			Session session = e.Session;
			Domain domain = e.Domain;
			DataObject securityRoot = session.SystemObjects.SecurityRoot;
			UserAccount userAccount = session.SystemObjects.AdministratorUser as UserAccount;
			UserAccount userAccount2 = session.SystemObjects.AnonymousUser as UserAccount;
			Role administratorsRole = session.SystemObjects.AdministratorsRole;
			Role usersRole = session.SystemObjects.UsersRole;
			if (userAccount == null)
			{
				if (session.SystemObjects.AdministratorUser != null)
				{
					session.SystemObjects.AdministratorUser.Remove();
				}
				userAccount = (UserAccount)session.CreateObject(typeof(UserAccount), domain.SystemObjectNames.AdministratorUserName);
				userAccount.SetPassword("password");
			}
			if (userAccount2 == null)
			{
				if (session.SystemObjects.AnonymousUser != null)
				{
					session.SystemObjects.AnonymousUser.Remove();
				}
				userAccount2 = (UserAccount)session.CreateObject(typeof(UserAccount), domain.SystemObjectNames.AnonymousUserName);
				userAccount2.SetPassword("");
			}
			if (usersRole == null)
			{
				usersRole = (Role)session.CreateObject(typeof(Role), domain.SystemObjectNames.UsersRoleName);
			}
			// Any recorded denial of administration permission for the administrator is removed
			// before the permission is granted.
			securityRoot.Permissions.RemoveDenied(userAccount, Permissions.AdministrationPermission.Value);
			securityRoot.Permissions.Allow(userAccount, Permissions.AdministrationPermission.Value);
			// Role membership is added only when missing, so running this again creates no
			// duplicates.
			if (!userAccount.Roles.Contains(administratorsRole))
			{
				userAccount.Roles.Add(administratorsRole);
			}
			if (!userAccount.Roles.Contains(usersRole))
			{
				userAccount.Roles.Add(usersRole);
			}
			// Cached system objects are dropped so later reads see the users and roles created or
			// replaced above.
			session.SystemObjects.InvalidateCachedSystemObjects();
		}
        
        /// <summary>
        /// Expects the derived class to have set everything the abstract storage members need. The
        /// three specific exceptions pass through unchanged. Any other failure deletes a database
        /// created in this call, or restores the pre-upgrade backup when one exists, and is wrapped
        /// in FailedToCreateDatabaseException or FailedToUpdateDatabaseException.
        /// </summary>
        protected void CreateDomain(string connectionUrl, bool createDatabaseIfNotExists)
        {
            string backupFilenameIfDatabaseIsUpgraded = null;

            try
            {
                if (!this.DatabaseExists())
                {
                    if (createDatabaseIfNotExists)
                    {
                        // DatabaseWasCreated is set right after creation, so a failure anywhere
                        // later makes the handler delete the new database.
                        this.CreateDatabase();
                        this.DatabaseWasCreated = true;
                        this.EnsureDatabaseIsPrepared();
                    }
                    else
                    {
                        throw new DatabaseDoesNotExistException(DatabaseLocation);
                    }
                }
                if (!this.DatabaseWasCreated)
                {
                    this.StatusHandler(Strings.InitDatabaseConnection);
                }

                // A new Domain replaces any earlier one, and all of the configuration below must
                // be in place before Domain.Build.
                Domain = new Domain(connectionUrl, "YOUR_DATAOBJECTS_CODE_PHRASE");
                Domain.SecurityMode = DomainSecurityMode.ProtectNewObjects | DomainSecurityMode.ProtectedByDefault;
                Domain.SessionSecurityOptions = SessionSecurityOptions.DenyUnknownMembers |
                                                SessionSecurityOptions.AskForSecurityContextAcquireExceptionPermissions |
                                                SessionSecurityOptions.AskForSecurityContextAcquirePermissions |
                                                SessionSecurityOptions.AskForSecurityContextHasExceptionPermissions |
                                                SessionSecurityOptions.AskForSecurityContextHasPermissions |
                                                SessionSecurityOptions.AskForSecurityContextMemberLoadExceptionPermissions |
                                                SessionSecurityOptions.AskForSecurityContextMemberLoadPermissions |
                                                SessionSecurityOptions.AskForSecurityContextMemberSaveExceptionPermissions |
                                                SessionSecurityOptions.AskForSecurityContextMemberSavePermissions |
                                                SessionSecurityOptions.CacheEntireSecurityScope;
                Domain.IdentifierPrefix = "ff";
                Domain.Guid = new Guid(DomainGuid);
                // Nine cultures are registered, and English is marked as the default.
                Domain.RegisterCulture(new Culture("da", "Danish", CultureInfo.GetCultureInfo("da-DK")));
                Domain.RegisterCulture(new Culture("de", "German", CultureInfo.GetCultureInfo("de-DE")));
                Domain.RegisterCulture(new Culture("en", "English", CultureInfo.GetCultureInfo("en-GB")));
                Domain.RegisterCulture(new Culture("es", "Spanish", CultureInfo.GetCultureInfo("es-ES")));
                Domain.RegisterCulture(new Culture("fr", "French", CultureInfo.GetCultureInfo("fr-FR")));
                Domain.RegisterCulture(new Culture("nl", "Dutch", CultureInfo.GetCultureInfo("nl-NL")));
                Domain.RegisterCulture(new Culture("no", "Norwegian", CultureInfo.GetCultureInfo("nb-NO")));
                Domain.RegisterCulture(new Culture("pl", "Polish", CultureInfo.GetCultureInfo("pl-PL")));
                Domain.RegisterCulture(new Culture("sv", "Swedish", CultureInfo.GetCultureInfo("sv-SE")));
                Domain.Cultures["en"].Default = true;
                Domain.ThreadedBuildExecution = true;
                // The Upgrade option together with UpdateMode lets Build change the schema of an
                // existing database.
                Domain.DatabaseOptions = DomainDatabaseOptions.MayUsePrivateStructure | DomainDatabaseOptions.Upgrade | DomainDatabaseOptions.DetermineTablesWithOneQuery;
                Domain.RegisterTypes("Alrato.Ff.Core");
                Domain.RegisterServices("Alrato.Ff.Core");
                Initialize.RegisterQuery(Domain);
                Initialize.RegisterQueryNavigator(Domain);
                Initialize.RegisterSecurity(Domain);
                Initialize.RegisterEventService(Domain);
                Initialize.RegisterFilterService(Domain);
                Domain.TransactionalUpdate = true;
				// Must be attached before Build so that system objects are checked while the
				// Domain is built.
				Domain.InitializeSystemObjects += InitSystemObjects;

				Domain.ProxyAssemblyCacheFolder = AssemblyFolder;
				// The stored version is read before the build changes anything, and
				// UpdateDatabaseVersion writes the new one only after a successful build.
				var oldVersion = GetDatabaseVersion();
                var newVersion = CurrentVersion;
                bool isFpData = oldVersion.Build == 60001 || newVersion.Build == 60001;

                if (oldVersion > newVersion && !isFpData)
                {
                    throw new DatabaseIsNewerThanApplicationException(this.DatabaseLocation, oldVersion.ToString(),
                                                                      newVersion.ToString());
                }

                if (isFpData)
                {
                    DatabaseWasUpdated = false;
                }
                else
                {
                    this.DatabaseWasUpdated = oldVersion != newVersion;
                }

                if (this.DatabaseWasUpdated && !this.DatabaseWasCreated && !isFpData)
                {
                    // The user is asked only when the connection cannot back up by itself.
                    // BackupDatabaseBeforeUpgrade is called either way, and its file name is what
                    // the failure handler uses to restore.
                    if (!SupportsBackup && AskUserToBackupDBBeforeUpgrade != null)
                        if (AskUserToBackupDBBeforeUpgrade(this))
                            throw new OperationCanceledException("SQL Server upgrade cancelled by user.");
                    
                    backupFilenameIfDatabaseIsUpgraded = BackupDatabaseBeforeUpgrade();
                }

                // If the version info file does not exist, delete the assemblies folder and create it anew with an empty version info file.
                if (!File.Exists(VersionFile))
                {
                    // Any stale proxy assemblies are removed together with the folder.
                    if (Directory.Exists(AssemblyFolder))
                        Directory.Delete(AssemblyFolder, true);

                    Directory.CreateDirectory(AssemblyFolder);
					// The marker file is empty; only its presence matters.
					File.Create(VersionFile).Close();
                }

                if (!DatabaseWasCreated)
                {
                    StatusHandler(DatabaseWasUpdated ? Strings.UpgradingDatabase : Strings.OpeningDatabase);
                }

                // Runs before Domain.Build updates the schema, so it still works against the
                // stored structure.
                OnBeforeBuildDomain();
                Domain.DebugInfoOutputFolder = null;
                // Marks the build phase so that a failure during it can trigger a restore from the
                // backup.
                IsUpdating = DatabaseWasUpdated;
                try
                {
                    Domain.Build(UpdateMode);
                }
                catch (DomainConstructionException de)
                {
                    // An assembly that cannot be loaded is deleted before the error is passed on.
                    if (de.InnermostException is BadImageFormatException)
                    {
                        var ex = de.InnermostException;
                        var file = ex.Message.Substring(ex.Message.IndexOf("file:///") + 8);
                        file = file.Substring(0, file.IndexOf(".dll") + 4);
                        File.Delete(file);

                        throw;
                    }

                    // Any other construction failure is retried once, rebuilding the mapping
                    // schema without UpdateSchema. If the retry fails, the exception goes to the
                    // outer handler.
                    Domain.Build(DomainUpdateMode.Regular | DomainUpdateMode.RecreateMappingSchema);
                }

                if (DatabaseWasUpdated)
                {
                    // The new version is stored right after the build, before the data migrations
                    // below run.
                    UpdateDatabaseVersion();
                    IsUpdating = false;
                }
                else
                {
                    StatusHandler(Strings.InitDatabaseContent);
                }

				using (var session = Domain.CreateSession())
				{
					// The thread's formatting and UI cultures follow the session culture for the
					// rest of the process.
					Thread.CurrentThread.CurrentCulture = session.Culture.Info;
					Thread.CurrentThread.CurrentUICulture = session.Culture.Info;


					Alrato.Data.Services.SecurityService securityService = session.GetService<Alrato.Data.Services.SecurityService>();
					Alrato.Ff.Core.Services.SecurityService securityService2 = session.GetService<Alrato.Ff.Core.Services.SecurityService>();
					if (this.DatabaseWasUpdated || this.DatabaseWasCreated)
					{
						// Essential objects are ensured for new and upgraded databases before any
						// data migration.
						session.GetService<Alrato.Ff.Core.Services.LocalizationService>().EnsureEssentialObjectsAreCreated();
					}
					if (!this.DatabaseWasCreated && this.DatabaseWasUpdated)
					{
						// Migrations run only for existing databases. IsUpgrading covers the whole
						// call, so a failure inside it can lead to a restore.
						IsUpgrading = true;
						this.UpgradeDatabase(oldVersion, session);
						IsUpgrading = false;
					}
				}


            }
            catch (DatabaseIsNewerThanApplicationException)
            {
                // These three exceptions are rethrown as they are, so callers can tell them apart
                // from a failed build or upgrade.
                throw;
            }
            catch (DatabaseDoesNotExistException)
            {
                throw;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                if (DatabaseWasCreated)
                {
                    try
                    {
                        // Cleanup errors are swallowed so that the wrapped original exception is
                        // what reaches the caller.
                        DeleteCreatedDatabase();
                    }
                    catch { }

                    throw new FailedToCreateDatabaseException(DatabaseLocation, ex);
                }
                else if ((IsUpgrading || IsUpdating) && !string.IsNullOrEmpty(backupFilenameIfDatabaseIsUpgraded))
                {
                    // Restores only when the failure happened during the build or the migrations
                    // and a backup name was returned. The restore result is ignored and the
                    // failure is still reported.
                    RestoreDatabaseOnFailedUpgrade(backupFilenameIfDatabaseIsUpgraded);
                }

                throw new FailedToUpdateDatabaseException(DatabaseLocation, ex);
            }
        }

        public abstract string GetContainingSql(string unquotedSearchText);
        protected abstract string DatabaseLocation { get; }
        /// <summary>
        /// Read both in CreateDomain and in OnBeforeBuildDomain before UpdateDatabaseVersion runs,
        /// so both calls must return the stored version.
        /// </summary>
        public abstract Version GetDatabaseVersion();
        protected abstract void UpdateDatabaseVersion();
        /// <summary>
        /// The returned name is passed back to RestoreDatabaseOnFailedUpgrade. A null or empty
        /// value means no restore will be tried.
        /// </summary>
        protected abstract string BackupDatabaseBeforeUpgrade();
        protected abstract bool RestoreDatabaseOnFailedUpgrade(string backupFilenameIfDatabaseIsUpgraded);
        protected abstract void DeleteCreatedDatabase();
        public abstract void BackupDatabase(string backupFolder, int backupVersionsToKeep);
        public abstract void BackupDatabaseWithCloud(string backupFolder, int backupVersionsToKeep, string password);
        public abstract string GetDatabaseBackupPassword();

		protected virtual void OnBeforeBuildDomain()
		{
			// Nothing is saved unless CreateDomain decided this is an upgrade.
			if (!DatabaseWasUpdated) return;

			var oldVersion = GetDatabaseVersion();
            // If the database version is 0.0.0, it is a newly created SQL database and metadata doesn't exist. When attempting to 
            // get metadata, an exception is thrown and the database can't be upgraded at all.
		    if (oldVersion < new Version(5, 7, 3) && oldVersion.Major != 0)
                UpgradeHelper.SaveToFiles_PaymentTerms_DeliveryTerms(this.Domain);
		}

        protected virtual DomainUpdateMode UpdateMode
        {
            get
            {
                // Returns None when the database was neither created nor upgraded, which includes
                // build-60001 databases. In all other cases the build updates the schema and
                // recreates the mapping schema.
                if (!this.DatabaseWasUpdated && !this.DatabaseWasCreated)
                {
                    return DomainUpdateMode.None;
                }
                return DomainUpdateMode.Regular | DomainUpdateMode.UpdateSchema | DomainUpdateMode.RecreateMappingSchema;
            }
        }

        public virtual bool SupportsBackup
        {
            // When this is false, CreateDomain gives AskUserToBackupDBBeforeUpgrade the chance to
            // cancel the upgrade.
            get { return false; }
        }

        public virtual bool HandleException(Exception exception, out bool requiresApplicationToExit, out string message)
        {
            // By default no exception is handled: the method returns false with no exit request
            // and an empty message.
            requiresApplicationToExit = false;
            message = String.Empty;
            return false;
        }

        public virtual void OnExitApplication()
        { }

        public abstract Alrato.Common.CommonService.Credentials[] GetCredentials();

	    public abstract Dictionary<String, List<String>> GetCompanyProfileIds();

        public virtual string GetDbPath()
        {
            // An empty string is returned unless a derived class overrides this.
            return "";
        }
    }
}
