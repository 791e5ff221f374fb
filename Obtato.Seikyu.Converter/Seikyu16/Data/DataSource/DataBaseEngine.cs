/*
 * Turns a data file path into SQL Server Compact connections, using one set of connection settings
 * shared by normal use and by DataBaseSchema.
 */
namespace Obtato.Seikyu.Converter.Seikyu16.Data.DataSource
{
    using System.Data.SqlServerCe;

    /// <summary>
    /// データベースエンジンです。データソース(データファイルのパス)から接続を作ります。
    /// </summary>
    public class DataBaseEngine
    {
        private readonly string _dataSource;

        public DataBaseEngine(string dataSource)
        {
            _dataSource = dataSource;
        }

        /// <summary>
        /// 接続を作ります(開かずに返します)。
        /// </summary>
        public SqlCeConnection CreateConnection()
        {
            // Returns a new unopened connection on each call; the caller owns it and must open and
            // dispose it.
            return new SqlCeConnection(CreateConnectionStringBuilder(_dataSource).ConnectionString);
        }

        /// <summary>
        /// 接続文字列ビルダーを作ります。
        /// </summary>
        public static SqlCeConnectionStringBuilder CreateConnectionStringBuilder(string dataSource)
        {
            // Static so that DataBaseSchema builds the file with the same MaxDatabaseSize and
            // FileMode as later connections use.
            return new SqlCeConnectionStringBuilder
            {
                DataSource = dataSource,
                MaxDatabaseSize = 3800,
                FileMode = "Read Write"
            };
        }
    }
}
