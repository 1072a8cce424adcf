using System;
using Alrato.Ff.Core.Properties;

namespace Alrato.Ff.Core.Exceptions {
    #region class DatabaseIsNewerThanApplicationException
    /// <summary>
    /// Represents an exception that is thrown when current database version is greater than a current application version
    /// of FsFaktura.
    /// </summary>
    [Serializable]
    public class DatabaseIsNewerThanApplicationException : UserMessageException {
        #region Construction
        /// <summary>
        /// Parameterless constructor with no message, separate from the formatted constructor
        /// below.
        /// </summary>
        public DatabaseIsNewerThanApplicationException() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseIsNewerThanApplicationException"/> class.
        /// </summary>
        /// <param name="path">Specifies database path.</param>
        /// <param name="dbVersion">Specifies database version.</param>
        /// <param name="appVersion">Specifies application version.</param>
        public DatabaseIsNewerThanApplicationException(string path, string dbVersion, string appVersion)
            : base(Resources.DatabaseIsNewerThanApplication, path, dbVersion, appVersion) { }
        #endregion
    }
    #endregion

    #region class DatabaseDoesNotExistException
    /// <summary>
    /// Represents an exception that is thrown when a database with a specified path does not exist.
    /// </summary>
    [Serializable]
    public class DatabaseDoesNotExistException : UserMessageException {
        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseDoesNotExistException"/> class.
        /// </summary>
        /// <param name="path">Database path.</param>
        public DatabaseDoesNotExistException(string path)
            : base(Resources.DatabaseDoesNotExist, path) { }
    }
    #endregion
}
