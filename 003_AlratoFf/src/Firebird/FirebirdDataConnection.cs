/*
 * Connects the application to a Firebird database, either on a server named in a small XML config
 * file or as an embedded local file, and handles version tracking, backup and restore for it. When
 * the database file sits on a network path, the constructor copies it into a local temp folder and
 * writes a lock file next to the original holding the user and machine name. OnExitApplication
 * later moves the local copy back and removes the lock. Version history lives in an UpgradeInfo
 * table, which GetDatabaseVersion reads (creating it on demand) and UpdateDatabaseVersion appends
 * to. Backups run gbak and then 7-Zip as external processes, prune older archives, and can upload
 * the archive with per-company-profile records through the online service.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;
using DataObjects.Net.Firebird;
using FirebirdSql.Data.FirebirdClient;
using Alrato.Common.CommonService;
using Alrato.Ff.Core;
using Alrato.Ff.Core.Exceptions;
using Alrato.Ff.Core.Services.OnlineService;
using Alrato.Ff.Localization;
using Domain = Alrato.Ff.Core.Domain;
using Errors = Alrato.Ff.Localization.Errors;
using FileInfo = System.IO.FileInfo;
using Instance = Alrato.Ff.Core.Services.OnlineService.Server;
using Strings = Alrato.Ff.Localization.Strings;

namespace Alrato.Ff.Firebird
{
    public class FirebirdDataConnection : DataConnectionBase
    {
        /// <summary>
        /// Extension used for timestamped and collision-free file names built in RestoreNetworkFile
        /// and BackupDatabaseBeforeUpgrade.
        /// </summary>
        public const string FILE_EXTENSION = ".ffen";

        /// <summary>
        /// Both tool paths are resolved against the application's base directory, so the
        /// executables must be deployed in these subfolders; CreateGbak and CreateLzma check for
        /// them and throw dedicated exceptions when missing.
        /// </summary>
        public static readonly string BackupTool = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BackupTool\\gbak.exe");
        public static readonly string CompressionTool = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CompressionTool\\7zr.exe");

        /// <summary>
        /// Path the Firebird client actually opens: the "database" attribute (or "ff") in server
        /// mode, the local cache copy for network files, or the given path otherwise.
        /// </summary>
        private readonly string localDatabasePath;
        /// <summary>
        /// Held open from CreateLockFile until OnExitApplication with FileShare.Read, so another
        /// process can read the lock contents but cannot open it for writing while this session
        /// runs.
        /// </summary>
        private FileStream networkLockFile;
        private string networkLockFilePath;
        /// <summary>
        /// Non-null only while the database was opened from a network path; IsNetworkFile and the
        /// backup and restore methods prefer it over the local cache path.
        /// </summary>
        private string networkPath;
        private readonly bool createDatabaseIfNotExists;

        public FirebirdDataConnection(string path, UpdateStatusHandler statusHandler, bool createDatabaseIfNotExists)
            : base(statusHandler)
        {
            this.createDatabaseIfNotExists = createDatabaseIfNotExists;
            // A path wrapped in double quotes, as passed on a command line, is unwrapped, so
            // "\"C:\\a.ffen\"" becomes C:\a.ffen.
            if (path.StartsWith("\"") && path.EndsWith("\""))
            {
                path = path.Substring(1, path.Length - 2);
            }
            // Any existing file under 2048 bytes is treated as an XML connection config rather
            // than a database; its root element supplies server, optional database (default "ff")
            // and optional port.
            if (File.Exists(path) && new FileInfo(path).Length < 2048)
            {
                var configDocument = new XmlDocument();
                configDocument.Load(path);
                ServerName = configDocument.DocumentElement.GetAttribute("server");
                if (configDocument.DocumentElement.HasAttribute("database"))
                {
                    localDatabasePath = configDocument.DocumentElement.GetAttribute("database");
                }
                else
                {
                    localDatabasePath = "ff";
                }
                if (configDocument.DocumentElement.HasAttribute("port"))
                {
                    // Convert.ToInt32 throws on a non-numeric port attribute, so a bad config
                    // fails the constructor.
                    ServerPort = Convert.ToInt32(configDocument.DocumentElement.GetAttribute("port"));
                }
                else
                {
                    ServerPort = null;
                }
            }
            // Server mode is chosen only when a non-empty server attribute was read; otherwise the
            // path is treated as a database file and, if it is on a network path, it is redirected
            // to a local cached copy.
            if (IsServerMode)
            {
                // Example: server="db1" and port="3050" give "DataSource=db1;Port=3050" before the
                // common settings are appended.
                ConnectionString = "DataSource=" + ServerName;
                if (ServerPort != null)
                {
                    ConnectionString += ";Port=" + ServerPort;
                }
            }
            else
            {
                // ServerType=1 selects the Firebird embedded engine, so no separate server process
                // is needed for local files.
                ConnectionString = "ServerType=1";
                localDatabasePath = GetDatabasePath(TempFolder, path);
            }
            // Appends the login, SQL dialect 3 and the database path. With pooling off, each Close
            // ends the physical connection instead of leaving it in a pool.
            ConnectionString += ";User=SYSDBA;Password=masterkey;Dialect=3;Pooling=false;Database=" + localDatabasePath;
            UpgradeHelper = new UpgradeHelper(this);
        }

        public string ServerName { get; set; }
        public int? ServerPort { get; set; }

        public string LocalDatabasePath
        {
            get { return localDatabasePath; }
        }

        public bool IsNetworkFile
        {
            get { return networkPath != null; }
        }

        public string NetworkPath
        {
            get { return networkPath; }
        }

        protected override string DatabaseLocation
        {
            get { return localDatabasePath; }
        }

        protected override bool DatabaseExists()
        {
            // In server mode existence cannot be checked through the file system, so it is assumed
            // to exist.
            return File.Exists(localDatabasePath) || IsServerMode;
        }

        protected bool IsServerMode
        {
            get { return !string.IsNullOrEmpty(ServerName); }
        }

        protected override void CreateDatabase()
        {
            StatusHandler(Strings.CreatingDatabase);
            // The target folder must exist before Firebird can create the file in it.
            Directory.CreateDirectory(Path.GetDirectoryName(localDatabasePath));
            FbConnection.CreateDatabase(ConnectionString);
            File.Move(localDatabasePath, localDatabasePath);
        }

        /// <summary>
        /// Decides which file to open and enforces single-user access for network files. An
        /// existing lock written by another user or machine stops the open with one of two
        /// exceptions, and a network path gets a fresh lock plus a local copy. For a local path
        /// both network fields are reset to null so IsNetworkFile reports false.
        /// </summary>
        private string GetDatabasePath(string cacheFolder, string path)
        {
            networkPath = path;
            // Lock file sits next to the shared database, e.g. \\srv\share\Data.ffen.lock.
            networkLockFilePath = networkPath + ".lock";
            var filename = Path.GetFileName(path);
            var returnPath = Path.Combine(cacheFolder, filename);
            if (File.Exists(networkLockFilePath))
            {
                string userName;
                string computerName;
                try
                {
                    // The lock holds two lines written by CreateLockFile: user name, then machine
                    // name.
                    using (var sr = new StreamReader(networkLockFilePath))
                    {
                        userName = sr.ReadLine();
                        computerName = sr.ReadLine();
                    }
                }
                catch (IOException)
                {
                    // An IOException while reading means the lock file is unavailable, so the
                    // owner is reported as unknown.
                    throw new DatabaseAlreadyOpenException("?", "?");
                }
                // A lock from this same user and machine is taken as this user's own earlier
                // session and is simply replaced by CreateLockFile below.
                if (userName != Environment.UserName || computerName != Environment.MachineName)
                {
                    // A live session keeps the lock open with FileShare.Read, so opening it here
                    // for writing fails with an IOException that propagates. A successful open
                    // means no session holds it and the previous one ended without removing it.
                    using (var lockFile = File.Open(networkLockFilePath, FileMode.Open, FileAccess.ReadWrite, FileShare.Read))
                    {
                        if (lockFile.CanWrite)
                        {
                            throw new DatabaseWasNotClosedProperlyException(userName, computerName);
                        }
                        throw new DatabaseAlreadyOpenException(userName, computerName);
                    }
                }
            }
            // Only network paths are cached locally and locked; local files are opened in place.
            if (CheckIfPathIsNetwork(path))
            {
                CreateLockFile();
                // An existing cache copy is reused as is. After a normal exit none remains,
                // because RestoreNetworkFile moves it back to the share.
                if (!File.Exists(returnPath))
                {
                    Directory.CreateDirectory(cacheFolder);
                    // If the network file does not exist yet, nothing is copied and the engine
                    // later creates the database at the cache path.
                    if (File.Exists(networkPath))
                    {
                        File.Copy(networkPath, returnPath);
                    }
                    return returnPath;
                }
                return returnPath;
            }
            networkPath = null;
            networkLockFilePath = null;
            return path;
        }

        /// <summary>
        /// A path counts as network when it starts with a backslash (UNC) or when its drive letter
        /// matches a mapped network drive. Matching is case-insensitive and stops at the first
        /// drive whose root prefixes the path; an unmatched path yields false.
        /// </summary>
        private bool CheckIfPathIsNetwork(string path)
        {
            var result = false;
            if (path.StartsWith("\\"))
            {
                result = true;
            }
            else
            {
                var pathUpper = path.ToUpper();
                foreach (var driveInfo in DriveInfo.GetDrives())
                {
                    if (pathUpper.StartsWith(driveInfo.Name.ToUpper()))
                    {
                        result = driveInfo.DriveType == DriveType.Network;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Recreates the lock with this user and machine name and keeps the stream open in
        /// networkLockFile. The writer is flushed but not disposed, because disposing it would
        /// close the underlying stream and release the lock.
        /// </summary>
        private void CreateLockFile()
        {
            if (File.Exists(networkLockFilePath))
            {
                File.Delete(networkLockFilePath);
            }
            networkLockFile = File.Open(networkLockFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
            File.SetAttributes(networkLockFilePath, FileAttributes.Hidden);
            var crfile = new StreamWriter(networkLockFile, Encoding.UTF8);
            crfile.WriteLine(Environment.UserName);
            crfile.WriteLine(Environment.MachineName);
            crfile.Flush();
        }

        /// <summary>
        /// Moves the working copy over the network file with a safety step: the existing file is
        /// first renamed to "&lt;name&gt; - yyyy-MM-dd-HH-mm-ss.ffen", then the new file is moved
        /// in, and only then is the renamed original deleted. If the move in fails, the renamed
        /// original stays on disk.
        /// </summary>
        public static void RestoreNetworkFile(string source, string network)
        {
            var exists = File.Exists(network);
            string tempOldFileName =
                Path.Combine(Path.GetDirectoryName(network),
                    Path.GetFileNameWithoutExtension(network) + " - " +
                    DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss") + FILE_EXTENSION);
            if (exists)
            {
                // Renaming and moving retry and rethrow on final failure; the cleanup deletes
                // below retry but give up silently.
                DoWithRetry(() => File.Move(network, tempOldFileName), true);
            }
            else
            {
                Directory.CreateDirectory(Path.GetDirectoryName(network));
            }
            DoWithRetry(() => File.Move(source, network), true);
            if (exists)
            {
                DoWithRetry(() => File.Delete(tempOldFileName), false);
            }
            // Removing the lock lets other users open the file again; GetDatabasePath treats a
            // missing lock as free.
            if (File.Exists(network + ".lock"))
            {
                DoWithRetry(() => File.Delete(network + ".lock"), false);
            }
        }

        /// <summary>
        /// Retries the action once per second until it succeeds. The check uses the value before
        /// incrementing, so failures at count 0 through 5 sleep and retry, and the seventh failure
        /// (count 6) rethrows or stops: seven attempts and about six seconds of waiting in all.
        /// </summary>
        private static void DoWithRetry(ThreadStart handler, bool throwException)
        {
            var count = 0;
            while (true)
            {
                try
                {
                    handler();
                    break;
                }
                catch (Exception)
                {
                    if (count++ > 5)
                    {
                        if (throwException)
                        {
                            throw;
                        }
                        break;
                    }
                    Thread.Sleep(1000);
                }
            }
        }

        /// <summary>
        /// Creates the UpgradeInfo version table inside a transaction. If the table already exists
        /// the statement fails, the transaction is rolled back and the exception propagates to the
        /// caller.
        /// </summary>
        protected override void EnsureDatabaseIsPrepared()
        {
            var connection = new FbConnection(ConnectionString);
            connection.Open();
            var transaction = connection.BeginTransaction();
            try
            {
                var command = connection.CreateCommand();
                command.Transaction = transaction;
                command.CommandText = "CREATE TABLE \"UpgradeInfo\" (\"Date\" TIMESTAMP NOT NULL, \"Major\" INTEGER NOT NULL, \"Minor\" INTEGER NOT NULL, \"Build\" INTEGER NOT NULL, \"Revision\" INTEGER NOT NULL)";
                command.ExecuteNonQuery();
                transaction.Commit();
            }
            catch (Exception)
            {
                transaction.Rollback();
                throw;
            }
            connection.Close();
        }

        public override string GetContainingSql(string unquotedSearchText)
        {
            // Builds a Firebird CONTAINING predicate, which matches substrings case-insensitively;
            // the search text is quoted by Domain.Utils.QuoteString before it is concatenated into
            // the SQL.
            return "containing " + Domain.Utils.QuoteString(unquotedSearchText);
        }

        public override bool HandleException(Exception exception, out bool requiresApplicationToExit,
            out string message)
        {
            var baseException = exception as FbException;
            if (baseException != null)
            {
                // Only a Firebird exception whose message contains this text is handled, and it
                // always requires the application to exit; every other exception is reported as
                // unhandled with an empty message.
                if (exception.Message.Contains("invalid transaction handle"))
                {
                    requiresApplicationToExit = true;
                    message = Strings.InvalidTransactionHandleMessage;
                    return true;
                }
            }
            requiresApplicationToExit = false;
            message = string.Empty; ;
            return false;
        }

        public override string GetDbPath()
        {
            return LocalDatabasePath;
        }

        /// <summary>
        /// Pools are cleared first so no connection still holds the cached file. The lock handle is
        /// then closed so RestoreNetworkFile can delete the lock, and the local copy is moved back
        /// to the share.
        /// </summary>
        public override void OnExitApplication()
        {
            CloseConnection();
            if (IsNetworkFile)
            {
                if (networkLockFile != null)
                {
                    networkLockFile.Close();
                    networkLockFile = null;
                }
                RestoreNetworkFile(LocalDatabasePath, NetworkPath);
            }
        }

        private void CloseConnection()
        {
            try
            {
                // Clearing all pools closes idle physical connections. An AccessViolationException
                // thrown by the native client during this call is swallowed.
                FbConnection.ClearAllPools();
            }
// ReSharper disable EmptyGeneralCatchClause
            catch (AccessViolationException)
// ReSharper restore EmptyGeneralCatchClause
            {
            }
        }

        /// <summary>
        /// Appends one UpgradeInfo row with the current time and CurrentVersion. GetDatabaseVersion
        /// reads the row with the latest Date, so this insert becomes the reported version.
        /// </summary>
        protected override void UpdateDatabaseVersion()
        {
            var connection = new FbConnection(ConnectionString);
            connection.Open();
            var transaction = connection.BeginTransaction();
            try
            {
                var databaseVersion = CurrentVersion;
                var command = connection.CreateCommand();
                command.Transaction = transaction;
                command.CommandText = "INSERT INTO \"UpgradeInfo\" (\"Date\", \"Major\", \"Minor\", \"Build\", \"Revision\") VALUES(@date, @major, @minor, @build, @revision)";
                command.Parameters.Add("@date", DateTime.Now);
                command.Parameters.Add("@major", databaseVersion.Major);
                command.Parameters.Add("@minor", databaseVersion.Minor);
                command.Parameters.Add("@build", databaseVersion.Build);
                command.Parameters.Add("@revision", databaseVersion.Revision);
                command.ExecuteNonQuery();
                transaction.Commit();
            }
            catch
            {
                transaction.Rollback();
                throw;
            }
            finally
            {
                connection.Close();
            }
        }

        protected override string BackupDatabaseBeforeUpgrade()
        {
            // Copies the original network file when there is one, otherwise the local database
            // file, into a backup subfolder next to it.
            var path = networkPath ?? LocalDatabasePath;
            var backupPath = Path.Combine(Path.GetDirectoryName(path), Strings.DatabaseUpgradeBackupFolderName + "\\");
            var backupFilename = string.Format(
                    Strings.DatabaseUpgradeBackupFileName,
                    Path.GetFileNameWithoutExtension(path),
                    GetDatabaseVersion());
            string backupFile = null;
            try
            {
                if (!Directory.Exists(backupPath))
                {
                    Directory.CreateDirectory(backupPath);
                }
                backupFile = Path.Combine(backupPath, backupFilename + FILE_EXTENSION);
                var count = 0;
                // Avoids overwriting earlier backups by appending a counter directly to the name,
                // e.g. Data.ffen, then Data1.ffen, then Data2.ffen.
                while (File.Exists(backupFile))
                {
                    backupFile = Path.Combine(backupPath, backupFilename + (++count) + FILE_EXTENSION);
                }
                File.Copy(path, backupFile);
            }
            catch
            {
                /*ignore*/
            }
            // Errors are swallowed, so this is null if they happened before a name was chosen, and
            // otherwise a name whose copy may have failed. RestoreDatabaseOnFailedUpgrade checks
            // that the file exists before using it.
            return backupFile;
        }

        /// <summary>
        /// Returns false without touching anything when there is no backup name or file. Otherwise
        /// pools are cleared so the file is not in use, and the backup overwrites the network file
        /// if there is one, else the local file.
        /// </summary>
        protected override bool RestoreDatabaseOnFailedUpgrade(string backupFilenameIfDatabaseIsUpgraded)
        {
            if (string.IsNullOrEmpty(backupFilenameIfDatabaseIsUpgraded)) return false;
            if (!File.Exists(backupFilenameIfDatabaseIsUpgraded)) return false;
            CloseConnection();
            var path = networkPath ?? LocalDatabasePath;
            File.Copy(backupFilenameIfDatabaseIsUpgraded, path, true);
            return true;
        }

        public override Version GetDatabaseVersion()
        {
            // A missing database reports an empty Version.
            if (!DatabaseExists())
            {
                return new Version();
            }
            Version result;
            while (true)
            {
                result = new Version(0, 0, 0, 0);
                var connection = new FbConnection(ConnectionString);
                connection.Open();
                var transaction = connection.BeginTransaction();
                try
                {
                    var command = connection.CreateCommand();
                    command.Transaction = transaction;
                    // Rows are sorted newest first and only the first is read, so the latest
                    // recorded upgrade wins; with no rows the result stays 0.0.0.0.
                    command.CommandText = "SELECT * FROM \"UpgradeInfo\" ORDER BY \"Date\" DESC";
                    using (var reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            result = new Version((int)reader["Major"], (int)reader["Minor"], (int)reader["Build"], (int)reader["Revision"]);
                        }
                    }
                    transaction.Commit();
                    break;
                }
                catch (Exception e)
                {
                    transaction.Rollback();
                    if (e is FbException && ((FbException)e).ErrorCode == 335544569)
                    {
                        EnsureDatabaseIsPrepared();
                    }
                    else
                    {
                        throw;
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
            return result;
        }

        public override bool SupportsBackup
        {
            // Backup works in embedded mode, and in server mode only when the config named a
            // database other than the default "ff".
            get { return !IsServerMode || LocalDatabasePath != "ff"; }
        }

        protected override void DeleteCreatedDatabase()
        {
            File.Delete(localDatabasePath);
        }

        public override void Build()
        {
            FirebirdDriver.JustMakeSureThisTypeIsInitialized();
            // In server mode the host gets an explicit port, 0 when none was configured, e.g.
            // "db1:0". In embedded mode the host part is empty and the URL carries only the local
            // path.
            var serverName = IsServerMode
                ? ServerName + ":" + (ServerPort ?? 0)
                : null;
            var url = string.Format("fb2://SYSDBA:masterkey@{0}/{1}", serverName, localDatabasePath);
            CreateDomain(url, createDatabaseIfNotExists);
        }

        /// <summary>
        /// A relative folder is resolved against the directory of the network file, or of the local
        /// file when there is none. Example: "Backups" with \\srv\share\Data.ffen gives
        /// \\srv\share\Backups. Rooted folders are returned unchanged.
        /// </summary>
        public override string GetBackupFolderFullPath(string backupFolder)
        {
            var path = networkPath ?? LocalDatabasePath;
            if (!Path.IsPathRooted(backupFolder))
            {
                backupFolder = Path.Combine(Path.GetDirectoryName(path), backupFolder);
            }
            return backupFolder;
        }

        /// <summary>
        /// Gets the credentials from database, mostly used to get the user account id.
        /// </summary>
        public override Credentials[] GetCredentials()
        {
            FbConnection connection = new FbConnection(ConnectionString);
            connection.Open();
            FbTransaction transaction = connection.BeginTransaction();
            FbCommand command = connection.CreateCommand();
            command.Transaction = transaction;
            command.CommandText = "SELECT a.\"UserAccountID\", a.\"Email\", a.\"Password\" FROM \"ffFsAccount\" a";
            FbDataReader reader = command.ExecuteReader();
            var credentialsList = new System.Collections.Generic.List<Credentials>();
            // Rows are kept only when account id, email and password are all non-empty; the id
            // must then parse as an integer or int.Parse throws. The result may be empty, which
            // callers handle differently: FirstOrDefault versus indexing [0].
            while (reader.Read())
            {
                string accId = reader[0].ToString();
                string acc = reader[1].ToString();
                string pass = reader[2].ToString();
                if (!string.IsNullOrEmpty(accId) && !string.IsNullOrEmpty(acc) && !string.IsNullOrEmpty(pass))
                {
                    credentialsList.Add(new Credentials
                    {
                        Email = acc,
                        UserAccountID = int.Parse(accId),
                        Password = pass,
                        Product = FsProduct.GalsarixInvoicing_English
                    });
                }
            }
            connection.Close();
            return credentialsList.ToArray();
        }

        public override System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> GetCompanyProfileIds()
        {
            FbConnection connection = new FbConnection(ConnectionString);
            connection.Open();
            FbTransaction transaction = connection.BeginTransaction();
            FbCommand command = connection.CreateCommand();
            command.Transaction = transaction;
            command.CommandText = "SELECT a.\"FsAccount\", a.\"Number\" FROM \"ffCompanyProfile\" a";
            FbDataReader reader = command.ExecuteReader();
            // Groups company profile numbers by the FsAccount column value. Example: rows (5,1),
            // (5,2), (7,1) give {"5": ["1","2"], "7": ["1"]}.
            var companyProfileIdsList = new System.Collections.Generic.Dictionary<string,System.Collections.Generic.List<string>>();
            while (reader.Read())
            {
                string userAccountId = reader[0].ToString();
                string companyProfileId = reader[1].ToString();
                if (companyProfileIdsList.ContainsKey(userAccountId))
                    companyProfileIdsList[userAccountId].Add(companyProfileId);
                else
                {
                    companyProfileIdsList.Add(userAccountId,new System.Collections.Generic.List<string>());
                    companyProfileIdsList[userAccountId].Add(companyProfileId);
                }
            }
            connection.Close();
            return companyProfileIdsList;
        }

        public override string GetDatabaseBackupPassword()
        {
            string password = null;
            FbConnection connection = new FbConnection(ConnectionString);
            connection.Open();
            FbTransaction transaction = connection.BeginTransaction();
            FbCommand command = connection.CreateCommand();
            command.Transaction = transaction;
            command.CommandText = "SELECT a.\"DatabaseBackupPassword\" FROM \"ffPasswordDocument\" a";
            FbDataReader reader = command.ExecuteReader();
            // Only the last row read is kept; with no rows the result is null.
            while (reader.Read())
            {
                password = reader[0].ToString();
            }
            connection.Close();
            return password;
        }

        /// <summary>
        /// Nothing is read from the database here: each call makes a new random GUID and stamps
        /// today's date as yyyy-MM-dd.
        /// </summary>
        public Alrato.Common.CommonService.DatabaseBackup GetDatabaseBackupDetails(string userAccountId, string companyProfileId)
        {
            Guid databaseGuid = Guid.NewGuid();
            var dbbackup = new Alrato.Common.CommonService.DatabaseBackup
            {
                UserAccountID = userAccountId,
                CompanyProfileId = companyProfileId,
                DatabaseGuid = databaseGuid.ToString(),
                UploadDate = DateTime.Now.ToString("yyyy-MM-dd")
            };
            return dbbackup;
        }

        public void BackupToCloud(Credentials credentials, System.Collections.Generic.List<Alrato.Common.CommonService.DatabaseBackup> databaseDetails, string filepath)
        {
            // The whole archive is read into memory and sent in one service call, named after the
            // file without its extension.
            var attachment = new Alrato.Common.CommonService.FileInfo
            {
                Name = Path.GetFileNameWithoutExtension(filepath),
                Description = Path.GetFileNameWithoutExtension(filepath) + "backup",
                Data = File.ReadAllBytes(filepath),
                ContentType = "application/octet-stream"
            };
            Instance.SaveDatabases(credentials, databaseDetails.ToArray(), attachment);
        }

        /// <summary>
        /// Produces one backup record per company profile across all accounts. Every record carries
        /// the given credentials' account id, not the account key it was grouped under.
        /// </summary>
        public System.Collections.Generic.List<DatabaseBackup> GetCompanyProfileDatabaseBackups(Credentials credentials)
        {
            var databases = new System.Collections.Generic.List<DatabaseBackup>();
            var companyProfiles = GetCompanyProfileIds();
            foreach (var account in companyProfiles.Keys)
            {
                foreach (var profile in companyProfiles[account])
                {
                    databases.Add(GetDatabaseBackupDetails(credentials.UserAccountID.ToString(), profile));
                }
            }
            return databases;
        }

        /// <summary>
        /// Creates a gbak file from firebird database with gbak.
        /// </summary>
        public string CreateGbak(Version v, Credentials credentials, string location, string backupFolder)
        {
            if (!File.Exists(BackupTool))
            {
                throw new BackupToolNotFoundException();
            }
            Directory.CreateDirectory(backupFolder);
            // The backup name comes from the localized format with the database base name and the
            // current time. gbak reads LocalDatabasePath, the local cache copy for network files.
            var backupFile = Path.Combine(backupFolder,
                string.Format(Strings.BackupFileFormat, Path.GetFileNameWithoutExtension(location), DateTime.Now));
            // -t writes a transportable backup and -v logs verbosely; a non-zero exit code is
            // turned into an exception.
            var psi = new ProcessStartInfo(BackupTool, string.Format(@"-v -t -user SYSDBA -password ""masterkey"" ""{0}"" ""{1}""", LocalDatabasePath, backupFile))
            {
                WindowStyle = ProcessWindowStyle.Hidden
            };
            var p = Process.Start(psi);
            p.WaitForExit();
            if (p.ExitCode != 0)
            {
                throw new Exception(Strings.GbakFailed);
            }
            return backupFile;
        }

        /// <summary>
        /// Zips the gbak file to an lzma archive.
        /// </summary>
        public string CreateLzma(Version v, Credentials credentials, string backupFolder, string backupFile, string location)
        {
            if (!File.Exists(CompressionTool))
            {
                throw new CompressionToolNotFoundException();
            }
            // Path.Combine drops earlier segments when a later one is rooted. BackupDatabase
            // always passes a rooted backupFolder, so the archive lands in backupFolder and
            // location has no effect.
            var compressedFileName = Path.Combine(location, backupFolder, Path.GetFileNameWithoutExtension(backupFile) + ".ff7z");
            // 7-Zip switches: add to a 7z archive using LZMA at maximum level (mx=9), 64 fast
            // bytes, a 32 MB dictionary and solid mode. Note the archive path is argument {1} and
            // the input file {0}.
            var psi = new ProcessStartInfo(CompressionTool, string.Format(@"a -t7z -m0=lzma -mx=9 -mfb=64 -md=32m -ms=on ""{1}"" ""{0}""", backupFile, compressedFileName))
            {
                WindowStyle = ProcessWindowStyle.Hidden
            };
            var p = Process.Start(psi);
            p.WaitForExit();
            if (p.ExitCode != 0)
            {
                throw new Exception(Errors.LzmaPasswordError);
            }
            return compressedFileName;
        }

        /// <summary>
        /// Zips the gbak file to an lzma archive, password protected archive.
        /// </summary>
        public string CreateLzma(Version v, Credentials credentials, string backupFolder, string backupFile, string location, string password)
        {
            if (!File.Exists(CompressionTool))
            {
                throw new CompressionToolNotFoundException();
            }
            var compressedFileName = Path.Combine(location, backupFolder, Path.GetFileNameWithoutExtension(backupFile) + ".ff7z");
            // Same settings as the unprotected overload, with -p setting the archive password.
            var psi = new ProcessStartInfo(CompressionTool, string.Format(@"a -t7z -m0=lzma -mx=9 -mfb=64 -md=32m -ms=on ""{1}"" ""{0}"" -p""{2}""", backupFile, compressedFileName, password))
            {
                WindowStyle = ProcessWindowStyle.Hidden
            };
            var p = Process.Start(psi);
            p.WaitForExit();
            if (p.ExitCode != 0)
            {
                throw new Exception(Errors.LzmaPasswordError);
            }
            return compressedFileName;
        }

        public static int ExtractFromLzma(string compressedFileName)
        {
            // e extracts without folder structure into the current working directory, which the
            // child process inherits; -aoa overwrites existing files without prompting. The exit
            // code is returned, not checked.
            var psi = new ProcessStartInfo(CompressionTool, string.Format(@"e ""{0}"" -aoa", compressedFileName))
            {
                WindowStyle = ProcessWindowStyle.Hidden
            };
            var p = Process.Start(psi);
            p.WaitForExit();
            return p.ExitCode;
        }

        public static int ExtractFromLzma(string compressedFileName, string password)
        {
            var psi = new ProcessStartInfo(CompressionTool, string.Format(@"e ""{0}"" -p""{1}"" -aoa", compressedFileName, password))
            {
                WindowStyle = ProcessWindowStyle.Hidden
            };
            var p = Process.Start(psi);
            p.WaitForExit();
            return p.ExitCode;
        }

        /// <summary>
        /// Deletes all the older database backup files. Keeps only the amount of backup versions that the user wants to keep.
        /// </summary>
        public void ClearOldBackups(string backupFolder,int backupVersionsToKeep)
        {
            try
            {
                string[] backupFiles = Directory.GetFiles(backupFolder, "*.ff7z");
                // Archives are sorted by creation time and reversed so index 0 is the newest.
                var orderedFiles = backupFiles.OrderBy(x => File.GetCreationTime(x)).ToList();
                if (orderedFiles.Count > 1)
                {
                    orderedFiles.Reverse();
                    // When the two newest archives share a day of year, the older of them is
                    // deleted so only the latest backup of that day remains. Example: keep 3 with
                    // [A today, B today, C, D, E] deletes B, then E, leaving A, C, D.
                    if (File.GetCreationTime(orderedFiles[0]).DayOfYear==File.GetCreationTime(orderedFiles[1]).DayOfYear)
                    {
                        File.Delete(orderedFiles[1]);
                        orderedFiles.RemoveAt(1);
                    }
                    if (orderedFiles.Count > backupVersionsToKeep)
                    {
                        // Everything from position backupVersionsToKeep onward is deleted; a value
                        // of 0 deletes all remaining archives.
                        for (int i = backupVersionsToKeep; i < orderedFiles.Count; i++)
                        {
                            File.Delete(orderedFiles[i]);
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        ///  Backup the firebird database to a compressed gbak file.
        /// </summary>
        /// <param name="backupFolder">The folder where the backup is written</param>
        /// <param name="backupVersionsToKeep">how many versions to keep as decided by the user</param>
        public override void BackupDatabase(string backupFolder, int backupVersionsToKeep)
        {
            // Version and credentials are read before CloseConnection because both open
            // connections. The archive is built from gbak output, and the uncompressed gbak file
            // is deleted once compression has succeeded.
            Version v = CurrentVersion;
            var credentials = GetCredentials().FirstOrDefault();
            var dbBackups = credentials != null ? GetCompanyProfileDatabaseBackups(credentials) : null;
            CloseConnection();
            var location = networkPath ?? LocalDatabasePath;
            if (!Path.IsPathRooted(backupFolder))
            {
                backupFolder = Path.Combine(Path.GetDirectoryName(location), backupFolder);
            }
            string backupFile = CreateGbak(v, credentials, location, backupFolder);
            CreateLzma(v, credentials, backupFolder, backupFile, location);
            File.Delete(backupFile);
            ClearOldBackups(backupFolder,backupVersionsToKeep);
        }

        /// <summary>
        ///  Backup the firebird database to a compressed gbak file.
        ///  The created file is password protected, the password is stored in the database.
        /// </summary>
        /// <param name="backupFolder">The folder where the backup is written</param>
        /// <param name="backupVersionsToKeep">how many versions to keep as decided by the user</param>
        public override void BackupDatabaseWithCloud(string backupFolder, int backupVersionsToKeep, string password)
        {
            Version v = CurrentVersion;
            // Indexing [0] throws when GetCredentials returns no usable row, so a cloud backup
            // requires a stored account.
            var credentials = GetCredentials()[0];
            var dbBackups = GetCompanyProfileDatabaseBackups(credentials);
            CloseConnection();
            var location = networkPath ?? LocalDatabasePath;
            if (!Path.IsPathRooted(backupFolder))
            {
                backupFolder = Path.Combine(Path.GetDirectoryName(location), backupFolder);
            }
            // A password passed in takes precedence over the one stored in the database; if
            // neither is available the backup stops before any file is written.
            password = password ?? GetDatabaseBackupPassword();
            if (string.IsNullOrEmpty(password))
            {
                throw new Exception(
                        "Password was missing when backing up to cloud, please generate a password by backing up to cloud from the software first");
            }
            string backupFile = CreateGbak(v, credentials, location, backupFolder);
            string gcbak_file_name = CreateLzma(v, credentials, backupFolder, backupFile, location, password);
            File.Delete(backupFile);
            ClearOldBackups(backupFolder, backupVersionsToKeep);
            try
            {
                // Upload happens after local pruning, so the new archive is already on disk even
                // if the upload throws.
                BackupToCloud(credentials,dbBackups,gcbak_file_name);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Restores a database backup to a database file.
        /// </summary>
        public static void RestoreDatabase(string backupFile, string restorePath)
        {
            // Never overwrites an existing file: an underscore is appended until the name is free,
            // e.g. Data.ffen, then Data_.ffen, then Data__.ffen.
            while (File.Exists(restorePath))
            {
                restorePath = Path.Combine(Path.GetDirectoryName(restorePath), Path.GetFileNameWithoutExtension(restorePath) + "_.ffen");
            }
            // GetTempFileName creates an empty file, which is deleted so gbak -c can create the
            // database at that path itself.
            var fileBackup = Path.GetTempFileName();
            File.Delete(fileBackup);
            try
            {
                var psi = new ProcessStartInfo(BackupTool, string.Format(@"-c -v -user SYSDBA -password ""masterkey"" ""{0}"" ""{1}""",
                    backupFile, fileBackup))
                {
                    WindowStyle = ProcessWindowStyle.Hidden
                };
                var p = Process.Start(psi);
                p.WaitForExit();
                if (p.ExitCode != 0)
                {
                    throw new Exception(string.Format(Strings.BackupToolError, p.ExitCode));
                }
                File.Move(fileBackup, restorePath);
            }
            catch
            {
                throw;
            }
            finally
            {
                // Runs after a successful move too; by then the temp path no longer exists, and
                // File.Delete does nothing for a missing file.
                File.Delete(fileBackup);
            }
        }

        public virtual void SaveDatabase(Credentials credentials, int companyProfileNumber, Alrato.Common.CommonService.FileInfo attachment, string id)
        {
            Instance.SaveAttachment(credentials, companyProfileNumber, attachment, id);
        }

        public virtual byte[] GetDatabaseData(Credentials credentials, int companyProfileNumber, string id)
        {
            return Instance.GetAttachmentData(credentials, companyProfileNumber, id);
        }

        /// <summary>
        /// Decrypts with Rijndael using the UTF-16 bytes of the password as the key, so only
        /// passwords of 8, 12 or 16 characters give the 16, 24 or 32 bytes it accepts. The IV is
        /// the UTF-16 encoding of a fixed 8-character string, which gives the 16 bytes the default
        /// block size needs. Data is copied one byte at a time until ReadByte returns -1.
        /// </summary>
        private static void DecryptFile(string inputFile, string outputFile, string password)
        {
            try
            {
                UnicodeEncoding UE = new UnicodeEncoding();
                byte[] key = UE.GetBytes(password);
                byte[] IV = UE.GetBytes("FRq7DcOB");
                FileStream fsInput = new FileStream(inputFile, FileMode.Open);
                RijndaelManaged RMCrypto = new RijndaelManaged();
                CryptoStream cs = new CryptoStream(fsInput, RMCrypto.CreateDecryptor(key, IV), CryptoStreamMode.Read);
                FileStream fsOutput = new FileStream(outputFile, FileMode.Create);
                int data;
                while ((data = cs.ReadByte()) != -1)
                {
                    fsOutput.WriteByte((byte)data);
                }
                fsOutput.Close();
                cs.Close();
                fsInput.Close();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Decrypts to a name derived from the backup file and then hands that file to
        /// RestoreDatabase, which picks a free restore path and runs gbak on it.
        /// </summary>
        public static void RestoreEncryptedDatabase(string backupFile, string restorePath, string password)
        {
            var backupFileNameWithoutExtension = Path.GetFileNameWithoutExtension(backupFile);
            var backupFileExtension = Path.GetExtension(backupFile);
            var backupDirectory = Path.GetDirectoryName(backupFile);
            var decryptedBackupFile = backupFile + " restored";
            while (File.Exists(decryptedBackupFile + backupFileExtension))
            {
                decryptedBackupFile = Path.Combine(backupDirectory, backupFileNameWithoutExtension + "decrypted");
            }
            DecryptFile(backupFile, decryptedBackupFile,password);
            RestoreDatabase(decryptedBackupFile, restorePath);
        }
    }
}
