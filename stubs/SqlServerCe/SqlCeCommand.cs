// Stand-in for SqlCeCommand of Microsoft SQL Server Compact (System.Data.SqlServerCe), which is not served.
// Hands on to a System.Data.SQLite command; the SQL CE text its callers and LINQ to SQL send is first
// turned into SQLite's dialect (see SqlCeDialect).
using System.Data.Common;
using System.Data.SQLite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// A SQL statement run on a <see cref="SqlCeConnection"/>.
    /// </summary>
    public sealed class SqlCeCommand : DbCommand
    {
        private readonly SQLiteCommand _inner = new SQLiteCommand();
        private SqlCeConnection _connection;
        private SqlCeTransaction _transaction;

        public SqlCeCommand()
        {
            Parameters = new SqlCeParameterCollection(_inner.Parameters);
        }

        public SqlCeCommand(string commandText, SqlCeConnection connection)
            : this()
        {
            CommandText = commandText;
            Connection = connection;
        }

        public SqlCeCommand(string commandText, SqlCeConnection connection, SqlCeTransaction transaction)
            : this(commandText, connection)
        {
            Transaction = transaction;
        }

        public override string CommandText { get; set; }

        public override int CommandTimeout
        {
            get { return _inner.CommandTimeout; }
            set { _inner.CommandTimeout = value; }
        }

        /// <summary>
        /// Only CommandType.Text is run.
        /// </summary>
        public override CommandType CommandType { get; set; } = CommandType.Text;

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource { get; set; }

        public new SqlCeConnection Connection
        {
            get { return _connection; }
            set { _connection = value; }
        }

        public new SqlCeParameterCollection Parameters { get; }

        public new SqlCeTransaction Transaction
        {
            get { return _transaction; }
            set { _transaction = value; }
        }

        protected override DbConnection DbConnection
        {
            get { return _connection; }
            set { _connection = (SqlCeConnection)value; }
        }

        protected override DbParameterCollection DbParameterCollection => Parameters;

        protected override DbTransaction DbTransaction
        {
            get { return _transaction; }
            set { _transaction = (SqlCeTransaction)value; }
        }

        public override int ExecuteNonQuery()
        {
            return Run(command => command.ExecuteNonQuery());
        }

        public override object ExecuteScalar()
        {
            return Run(command => command.ExecuteScalar());
        }

        public new SqlCeDataReader ExecuteReader()
        {
            return ExecuteReader(CommandBehavior.Default);
        }

        public new SqlCeDataReader ExecuteReader(CommandBehavior behavior)
        {
            return Run(command => new SqlCeDataReader(command.ExecuteReader(behavior)));
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return ExecuteReader(behavior);
        }

        /// <summary>
        /// Does nothing in this stub, unlike SQL Server Compact, whose Prepare prepares the command
        /// on the data source before it is run.
        /// </summary>
        public override void Prepare()
        {
        }

        public override void Cancel()
        {
            _inner.Cancel();
        }

        /// <summary>
        /// Gives a SQLiteParameter, not the SqlCeParameter that SQL Server Compact creates.
        /// </summary>
        protected override DbParameter CreateDbParameter()
        {
            return new SQLiteParameter();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _inner.Dispose();
            }
            base.Dispose(disposing);
        }

        private T Run<T>(Func<SQLiteCommand, T> execute)
        {
            // TableDirect, which SQL Server Compact supports, throws NotSupportedException here.
            if (CommandType != CommandType.Text)
            {
                throw new NotSupportedException("Only CommandType.Text is supported.");
            }
            var connection = _connection?.Inner;
            _inner.Connection = connection;
            _inner.Transaction = _transaction?.Inner;
            string text = null;
            try
            {
                text = SqlCeDialect.Translate(CommandText, connection);
                _inner.CommandText = text;
                return execute(_inner);
            }
            catch (SQLiteException e)
            {
                SqlCeDialect.Recover(text, connection);
                throw new SqlCeException(e.Message, e);
            }
        }
    }
}
