/*
 * Event arguments for query navigator events; they carry no data.
 */
using System;

namespace Alrato.Data.Query
{
    [Serializable]
    public class QueryNavigatorEventArgs : EventArgs
    {
        public QueryNavigatorEventArgs()
        {
        }
    }
}
