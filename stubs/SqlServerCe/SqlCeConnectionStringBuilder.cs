// Stand-in for SqlCeConnectionStringBuilder of Microsoft SQL Server Compact (System.Data.SqlServerCe),
// which is not served. Builds the SQL CE style connection string that SqlCeConnection reads.
using System.Data.Common;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// Builds a connection string for <see cref="SqlCeConnection"/>.
    /// </summary>
    public sealed class SqlCeConnectionStringBuilder : DbConnectionStringBuilder
    {
        public string DataSource
        {
            get { return TryGetValue("Data Source", out var value) ? (string)value : string.Empty; }
            set { this["Data Source"] = value; }
        }

        /// <summary>
        /// The size limit in MB. SQLite has no such limit; the value is only kept in the string.
        /// </summary>
        public int MaxDatabaseSize
        {
            get { return TryGetValue("Max Database Size", out var value) ? Convert.ToInt32(value) : 0; }
            set { this["Max Database Size"] = value; }
        }

        /// <summary>
        /// "Read Write", "Read Only", "Exclusive" or "Shared Read"; only "Read Only" changes how the file is opened.
        /// </summary>
        public string FileMode
        {
            get { return TryGetValue("Mode", out var value) ? (string)value : string.Empty; }
            set { this["Mode"] = value; }
        }
    }
}
