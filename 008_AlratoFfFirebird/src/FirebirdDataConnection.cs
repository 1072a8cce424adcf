/*
 * Opens a Firebird database file through the DataConnectionBase hooks, keeping a local working
 * copy when the file sits on a network share. The constructor resolves the path first;
 * ResolveLocalDatabasePath copies a network file into the temp folder and holds an open lock file
 * beside it. Every later operation uses ConnectionString, which points at that local path.
 * GetDatabaseVersion, EnsureDatabaseIsPrepared and UpdateDatabaseVersion keep version history in
 * an UpgradeInfo table. The static RestoreNetworkFile moves a local copy back onto the share and
 * removes the lock file.
 */
using System;
using System.IO;
using System.Text;
using Alrato.Ff.Core;
using FirebirdSql.Data.FirebirdClient;
using Alrato.Ff.Core.Exceptions;
using System.Threading;
using Alrato.Data;

namespace Alrato.Ff.Firebird
{
    public class FirebirdDataConnection : DataConnectionBase
    {
        /// <summary>
        /// Extension given to the timestamped and versioned backup copies built in
        /// RestoreNetworkFile and BackupDatabase.
        /// </summary>
        public const string FILE_EXTENSION = ".ffen";

        /// <summary>
        /// The file Firebird actually opens: the caller's path for local files, or the copy in the
        /// temp folder for network files.
        /// </summary>
        private readonly string localDatabasePath;
        private readonly bool createDatabaseIfNotExists;
        /// <summary>
        /// Stays open after ResolveLocalDatabasePath returns, because the open handle with
        /// read-only sharing is what keeps other instances from deleting or recreating the lock
        /// file.
        /// </summary>
        private FileStream networkLockFile;
        private string networkLockFilePath;
        /// <summary>
        /// Stays null for local files, so IsNetworkFile and BackupDatabase use it to tell the two
        /// cases apart.
        /// </summary>
        private string networkPath;

        public FirebirdDataConnection(string path, UpdateStatusHandler statusHandler, bool createDatabaseIfNotExists)
            : base(statusHandler)
        {
            this.createDatabaseIfNotExists = createDatabaseIfNotExists;
            // Strips one pair of surrounding quotes, so "C:\Data\Books.ffen" with its quotes
            // becomes C:\Data\Books.ffen.
            if (path.StartsWith("\"") && path.EndsWith("\""))
            {
                path = path.Substring(1, path.Length - 2);
            }
            // Must run before the connection string is built, since that string embeds the
            // resolved local path; for network paths this call also takes the lock and copies the
            // file.
            this.localDatabasePath = ResolveLocalDatabasePath(this.TempFolder, path);
            // Pooling is turned off, so each connection opened below is released on Close instead
            // of being kept in a pool.
            this.ConnectionString = "ServerType=1;User=SYSDBA;Password=masterkey;Dialect=3;Pooling=false;Database=" + this.localDatabasePath;
        }

        public string ConnectionString
        {
            get; private set;
        }

        public string LocalDatabasePath
        {
            get { return this.localDatabasePath; }
        }

        public bool IsNetworkFile
        {
            get { return this.networkPath != null; }
        }

        public string NetworkPath
        {
            get { return this.networkPath; }
        }

        protected override string DatabaseLocation
        {
            get { return this.localDatabasePath; }
        }

        protected override bool DatabaseExists()
        {
            return File.Exists(this.localDatabasePath);
        }

        protected override void CreateDatabase()
        {
            this.StatusHandler(Alrato.Ff.Firebird.Properties.Resources.CreatingDatabase);
            // Firebird cannot create the file unless its folder exists, which matters for the temp
            // folder when a network file is new.
            Directory.CreateDirectory(Path.GetDirectoryName(this.localDatabasePath));
            FbConnection.CreateDatabase(this.ConnectionString);

            File.Move(this.localDatabasePath, this.localDatabasePath);
        }

        private string ResolveLocalDatabasePath(string cacheFolder, string path)
        {
            // determine whether it's a network drive 
            // if not, just return it
            bool isNetworkPath = false;
            // A leading backslash is taken as a UNC share path, so it is treated as a network path
            // without checking any drive.
            if (path.StartsWith("\\"))
            {
                isNetworkPath = true;
            }
            else
            {
                string upperPath = path.ToUpper();
                foreach (DriveInfo drive in DriveInfo.GetDrives())
                {
                    // Matches the path's drive root case-insensitively, so "x:\file" matches drive
                    // "X:\"; only the first matching drive decides the type.
                    if (upperPath.StartsWith(drive.Name.ToUpper()))
                    {
                        isNetworkPath = (drive.DriveType == DriveType.Network);
                        break;
                    }
                }
            }

            if (!isNetworkPath)
            {
                return path;
            }

            this.StatusHandler(Alrato.Ff.Firebird.Properties.Resources.MakingNetworkFileAvailable);

            // ok, it's a network path. 
            // so let's copy the file into working folder if it exists
            // and set it up for further syncs
            this.networkPath = path;
            this.networkLockFilePath = networkPath + ".lock";
            string name = Path.GetFileName(this.networkPath);
            string localPath = Path.Combine(cacheFolder, name);

            try
            {
                // Deleting first means a lock left by a process that has exited is cleared, while
                // a lock still held open elsewhere makes this delete throw.
                if (File.Exists(this.networkLockFilePath))
                {
                    File.Delete(this.networkLockFilePath);
                }
                // nobody can lock the file since the file is locked      
                // someone else can read the file (for information purposes)         
                this.networkLockFile = File.Open(this.networkLockFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
                File.SetAttributes(this.networkLockFilePath, FileAttributes.Hidden);

                // Records who holds the lock, one value per line, so a second instance that fails
                // to lock can name the owner.
                var writer = new StreamWriter(this.networkLockFile, System.Text.Encoding.UTF8);
                writer.WriteLine(Environment.UserName);
                writer.WriteLine(Environment.MachineName);
                writer.Flush();
            }
            catch (Exception ex)
            {
                // fail, we couldn't lock the file
                string userName = null;
                string machine = null;

                try
                {
                    // Opens with ReadWrite sharing so it can read the owner's lines while that
                    // owner still has the file open.
                    using (var stream = File.Open(this.networkLockFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    using (var reader = new StreamReader(stream, System.Text.Encoding.UTF8))
                    {
                        userName = reader.ReadLine();
                        machine = reader.ReadLine();
                    }
                }
                catch
                {
                }

                // Without a second line there is no owner to report, so a general message is used
                // instead.
                if (machine != null)
                {
                    throw new UserMessageException(ex, string.Format(Alrato.Ff.Firebird.Properties.Resources.CannotOpenNetworkFile, userName, machine));
                }
                else
                {
                    throw new UserMessageException(ex, Alrato.Ff.Firebird.Properties.Resources.CannotOpenNetworkFile2);
                }
            }

            // When no file exists on the share yet, nothing is copied and DatabaseExists reports
            // false for the returned local path.
            if (File.Exists(networkPath))
            {
                // locked network file, protect and copy it
                if (File.Exists(localPath))
                {
                    // A stale local copy is renamed with a timestamp, e.g. "2024-03-05 14-07-09 -
                    // Books.ffen", before a fresh copy replaces it.
                    string moveName = DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss - ") + name;
                    string moveToPath = Path.Combine(cacheFolder, moveName);
                    File.Move(localPath, moveToPath);
                    try
                    {
                        // The renamed copy is then moved next to the network file; if that fails
                        // it stays in the temp folder.
                        File.Move(moveToPath, Path.Combine(Path.GetDirectoryName(networkPath), moveName));
                    }
                    catch
                    {
                        // ignore any issues on moving backups into the permanent location
                        // they're cache only so it doesn't really hurt
                    }
                }
                else
                {
                    Directory.CreateDirectory(cacheFolder);
                }
                File.Copy(networkPath, localPath);
            }

            return localPath;
        }

        public static void RestoreNetworkFile(string source, string network)
        {
            bool fileExisted = File.Exists(network);
            // The backup name puts the timestamp straight after the file name, with no separator.
            string backup = Path.Combine(Path.GetDirectoryName(network), Path.GetFileNameWithoutExtension(network) +
                DateTime.Now.ToString("yyy-MM-dd-HH-mm-ss") + FirebirdDataConnection.FILE_EXTENSION);
            if (fileExisted)
            {
                // Moving the existing file aside frees the network name so the move below can
                // succeed, while keeping the old contents until it does.
                File.Move(network, backup);
            }
            else
            {
                Directory.CreateDirectory(Path.GetDirectoryName(network));
            }

            int tryCount = 0;
            while (true)
            {
                try
                {
                    File.Move(source, network);
                    break;
                }
                catch (Exception)
                {
                    // The check runs before the increment, so a failure while the count is 6
                    // rethrows: seven attempts in all, with a one second wait after each of the
                    // first six failures.
                    if (tryCount++ > 5)
                    {
                        throw;
                    }
                }
                Thread.Sleep(1000);
            }

            if (fileExisted)
            {
                // The backup is deleted only after the move has succeeded; if every attempt fails,
                // the exception leaves it in place.
                File.Delete(backup);
            }
            if (File.Exists(network + ".lock"))
            {
                // Removes the lock that ResolveLocalDatabasePath created, so the network file can
                // be opened again afterwards.
                File.Delete(network + ".lock");
            }
        }

        protected override void EnsureDatabaseIsPrepared()
        {
            var connection = new FbConnection(this.ConnectionString);
            connection.Open();
            var transaction = connection.BeginTransaction();
            try
            {
                var command = connection.CreateCommand();
                command.Transaction = transaction;
                // Creates the version table that GetDatabaseVersion and UpdateDatabaseVersion use;
                // if the table already exists the command fails, the transaction rolls back and
                // the exception reaches the caller.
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
            // Builds a Firebird CONTAINING predicate, which matches text holding the search value
            // as a substring without regard to case; the caller supplies the column in front of
            // it.
            return "containing " + Domain.Utils.QuoteString(unquotedSearchText);
        }

        public override bool HandleException(Exception exception, out bool requiresApplicationToExit, out string message)
        {
            // The error is recognised by its message text, and the caller is told the application
            // must exit.
            if (exception is FbException && exception.Message.Contains("invalid transaction handle"))
            {
                requiresApplicationToExit = true;
                message = Alrato.Ff.Firebird.Properties.Resources.InvalidTransactionHandleMessage;
                return true;
            }

            requiresApplicationToExit = false;
            message = string.Empty;
            return false;
        }

        protected override void UpdateDatabaseVersion()
        {
            var connection = new FbConnection(this.ConnectionString);
            connection.Open();
            var transaction = connection.BeginTransaction();
            try
            {

                // Each call adds a new row instead of updating one, so the table keeps a history
                // that GetDatabaseVersion reads newest first.
                var version = CurrentVersion;
                var command = connection.CreateCommand();
                command.Transaction = transaction;
                command.CommandText = "INSERT INTO \"UpgradeInfo\" (\"Date\", \"Major\", \"Minor\", \"Build\", \"Revision\") VALUES(@date, @major, @minor, @build, @revision)";
                command.Parameters.Add("@date", DateTime.Now);
                command.Parameters.Add("@major", version.Major);
                command.Parameters.Add("@minor", version.Minor);
                command.Parameters.Add("@build", version.Build);
                command.Parameters.Add("@revision", version.Revision);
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

        protected override void BackupDatabase()
        {
            string path = this.networkPath ?? this.localDatabasePath;
            string name = Path.GetFileNameWithoutExtension(path) + " - v" + GetDatabaseVersion().ToString(3);

            string folder = Path.GetDirectoryName(path);

            try
            {
                File.Copy(path, Path.Combine(folder, name + FirebirdDataConnection.FILE_EXTENSION), true);
            }
            catch
            {
                // ignore backup-related operations
            }
        }

        public override Version GetDatabaseVersion()
        {
            if (!DatabaseExists())
            {
                // The parameterless Version has Build and Revision of -1, which sets a missing
                // file apart from an empty table, read as 0.0.0.0.
                return new Version();
            }
            while (true)
            {
                var version = new Version(0, 0, 0, 0);
                var connection = new FbConnection(this.ConnectionString);
                connection.Open();
                var transaction = connection.BeginTransaction();
                try
                {
                    var command = connection.CreateCommand();
                    command.Transaction = transaction;
                    command.CommandText = "SELECT * FROM \"UpgradeInfo\" ORDER BY \"Date\" DESC";
                    using (var reader = command.ExecuteReader())
                    {
                        // Only the first row is read; because of the descending date order it
                        // holds the most recent version.
                        if (reader.Read())
                        {
                           version = new Version((int)reader["Major"], (int)reader["Minor"], (int)reader["Build"], (int)reader["Revision"]);
                        }
                    }
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    transaction.Rollback();

                    // For this one Firebird error code, the table is created and the loop runs the
                    // query again; any other error propagates.
                    if (ex is FbException && ((FbException)ex).ErrorCode == 335544569)
                    {
                        EnsureDatabaseIsPrepared();
                        continue;
                    }

                    throw;
                }
                finally
                {
                    connection.Close();
                }

                return version;
            }
        }

        protected override void DeleteCreatedDatabase()
        {
            File.Delete(this.localDatabasePath);
        }

        public override void Build()
        {
            // Passes the resolved local path, never the network path, so all work through the
            // domain happens on the local copy.
            CreateDomain("firebird://SYSDBA:masterkey@/" + this.localDatabasePath, this.createDatabaseIfNotExists);
        }
    }
}
