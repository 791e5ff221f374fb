// Stand-in for SqlCeException of Microsoft SQL Server Compact (System.Data.SqlServerCe), which is not served.
// Thrown by this stand-in wherever System.Data.SQLite reports an error, with that error as the inner exception.
using System.Data.Common;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// An error reported by the database engine.
    /// </summary>
    [Serializable]
    public sealed class SqlCeException : DbException
    {
        internal SqlCeException(string message, Exception innerException)
            : base(message, innerException)
        {
            HResult = innerException.HResult;
        }
    }
}
