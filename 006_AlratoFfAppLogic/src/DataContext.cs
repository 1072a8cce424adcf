/*
 * Keeps one shared database connection and session for the whole process. The file extension of
 * the path given to Initialize picks the backend. Initialize must run before GetDomain, LogIn or
 * the Session getter, or GetDomain throws. GetDomain builds the connection once under a lock.
 * LogIn then opens a session, remembers the credentials and passes the session and the
 * GetNewSession factory to WinForms.Settings. Reading Session before any login logs in
 * anonymously.
 */
using System;
using Alrato.Ff.Core;
using Alrato.Ff.Firebird;
using Alrato.Ff.Sql;
using DataObjects.NET;
using System.Data;

namespace Alrato.Ff.App.Logic
{
    public static class DataContext
    {
        private static Session session;
        private static string databasePath;
        private static string password;
        private static string userName;

        /// <summary>
        /// Serializes the first build of DataConnection so concurrent callers don't create two
        /// connections.
        /// </summary>
        static readonly object @lock = new object();

        public static DataConnectionBase DataConnection { get; private set; }

        public static Session Session
        {
            get
            {
                // The first read without a login opens an anonymous session.
                if (session == null)
                {
                    LogInAnonymously();
                }
                return session;
            }
        }

        public static string DatabasePath { get { return databasePath; } }

        public static void LogInAnonymously()
        {
            LogIn(GetDomain(null).SystemObjectNames.AnonymousUserName, "");
        }

        public static Domain GetDomain(UpdateStatusHandler statusHandler)
        {
            if (databasePath == null)
            {
                throw new InvalidOperationException("DatabasePath is null");
            }

            lock (@lock)
            {
                // The connection is built only once, so calling Initialize again with another path
                // doesn't replace it.
                if (DataConnection == null)
                {
                    DataConnectionBase connection;
                    // The match ignores case, so "books.FFEN" selects Firebird, and any other
                    // extension throws.
                    if (databasePath.EndsWith(".ffen", StringComparison.InvariantCultureIgnoreCase))
                    {
                        connection = new FirebirdDataConnection(databasePath, statusHandler, true);
                    }
                    else if (databasePath.EndsWith(".ffsen", StringComparison.InvariantCultureIgnoreCase))
                    {
                        connection = new SqlDataConnection(databasePath, statusHandler);
                    }
                    else
                    {
                        throw new InvalidOperationException("Invalid Database type");
                    }
                    
                    // Build runs before the assignment, so if Build throws, DataConnection stays
                    // null and the next call tries again.
                    connection.Build();
                    DataConnection = connection;

                    if (DataConnection.DatabaseWasUpdated)
                    {
                        UserSettings.Default.Upgrade();
                    }
                }

                return DataConnection.Domain;
            }
        }

        public static void LogIn(string userName, string password)
        {
            session = GetDomain(null).CreateSession(userName, password);
            if (DataConnection is FirebirdDataConnection)
            {
                session.DefaultIsolationLevel = IsolationLevel.Snapshot;
            }

            // Kept so GetNewSession can open more sessions with the same credentials.
            DataContext.userName = userName;
            DataContext.password = password;

            WinForms.Settings.Session = session;
            WinForms.Settings.GetSession = GetNewSession;
        }

        public static Session GetNewSession()
        {
            // If no login has happened yet, reading Session first logs in anonymously, which sets
            // these credentials.
            Session ret = Session.Domain.CreateSession(userName, password);
            if (DataConnection is FirebirdDataConnection)
            {
                ret.DefaultIsolationLevel = IsolationLevel.Snapshot;
            }
            return ret;
        }

        public static void Initialize(string dbPath)
        {
            databasePath = dbPath;
        }
    }
}
