using System;

namespace Alrato.Ff.App.Logic
{
    /// <summary>
    /// Event data for a located database; the path is set once in the constructor and cannot be
    /// changed by event handlers afterwards.
    /// </summary>
    public class DatabaseLocatedEventArgs : EventArgs
    {
        #region Ctor

        ///<summary>Inicializuje novou instanci <see cref="DatabaseLocatedEventArgs"/>.</summary>
        ///<param name="databasePath">Cesta k databázi.</param>
        public DatabaseLocatedEventArgs(string databasePath)
        {
            // The path is stored as passed, with no check for null or empty values.
            DatabasePath = databasePath;
        }

        #endregion

        #region Properties

        ///<summary>Získá cesta k databázi.</summary>
        public string DatabasePath { get; private set; }

        #endregion
    }
}
