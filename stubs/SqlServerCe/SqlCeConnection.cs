// Stand-in for SqlCeConnection of Microsoft SQL Server Compact (System.Data.SqlServerCe), which is not served.
// Hands on to a System.Data.SQLite connection on the same data source file. The class keeps its SQL CE name:
// LINQ to SQL (System.Data.Linq.DataContext) recognises it by that name and then writes SQL CE's dialect,
// which SqlCeCommand turns into SQLite's.
using System.Data.Common;
using System.Data.SQLite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// A connection to a database file.
    /// </summary>
    public sealed class SqlCeConnection : DbConnection
    {
        private string _connectionString = string.Empty;
        private string _dataSource = string.Empty;

        public SqlCeConnection()
        {
            Inner = new SQLiteConnection();
        }

        public SqlCeConnection(string connectionString)
            : this()
        {
            ConnectionString = connectionString;
        }

        internal SQLiteConnection Inner { get; }

        /// <summary>
        /// The SQL CE connection string ("Data Source=…; Password=…; Mode=…"). Only the data source
        /// and a "Read Only" mode are handed on; the file must exist, as with SQL CE. SQLite here has
        /// no encryption, so a password is ignored.
        /// </summary>
        public override string ConnectionString
        {
            get { return _connectionString; }
            set
            {
                var ce = new DbConnectionStringBuilder { ConnectionString = value ?? string.Empty };
                _dataSource = Find(ce, "Data Source", "DataSource") ?? string.Empty;
                var sqlite = new SQLiteConnectionStringBuilder { DataSource = _dataSource, FailIfMissing = true };
                if (string.Equals(Find(ce, "Mode", "File Mode"), "Read Only", StringComparison.OrdinalIgnoreCase))
                {
                    sqlite.ReadOnly = true;
                }
                Inner.ConnectionString = sqlite.ConnectionString;
                _connectionString = value ?? string.Empty;
            }
        }

        public override string Database => _dataSource;

        public override string DataSource => _dataSource;

        public override string ServerVersion => Inner.ServerVersion;

        public override ConnectionState State => Inner.State;

        public override void Open()
        {
            try
            {
                Inner.Open();
            }
            catch (SQLiteException e)
            {
                throw new SqlCeException(e.Message, e);
            }
        }

        public override void Close()
        {
            Inner.Close();
        }

        public override void ChangeDatabase(string databaseName)
        {
            Inner.ChangeDatabase(databaseName);
        }

        public new SqlCeTransaction BeginTransaction()
        {
            return (SqlCeTransaction)BeginDbTransaction(IsolationLevel.Unspecified);
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            // SQLite transactions are serializable; the level asked for is not handed on.
            try
            {
                return new SqlCeTransaction(this, Inner.BeginTransaction());
            }
            catch (SQLiteException e)
            {
                throw new SqlCeException(e.Message, e);
            }
        }

        public new SqlCeCommand CreateCommand()
        {
            return new SqlCeCommand { Connection = this };
        }

        protected override DbCommand CreateDbCommand()
        {
            return CreateCommand();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Inner.Dispose();
            }
            base.Dispose(disposing);
        }

        private static string Find(DbConnectionStringBuilder builder, params string[] keys)
        {
            foreach (var key in keys)
            {
                if (builder.TryGetValue(key, out var value))
                {
                    return Convert.ToString(value);
                }
            }
            return null;
        }
    }
}
