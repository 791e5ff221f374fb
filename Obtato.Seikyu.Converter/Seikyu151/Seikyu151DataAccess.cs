/*
 * Turns a data file path into an unopened SQL Server Compact connection; callers open it, run
 * their own conversion SQL on it and dispose it.
 */
namespace Obtato.Seikyu.Converter.Seikyu151
{
    using System.Data.SqlServerCe;

    /// <summary>
    /// 請求15(15.0.1 / 15.1.1)のデータファイルへのアクセス。15.1.1 への変換は SQL を直接実行するので、接続だけを作ります。
    /// </summary>
    public class Seikyu151DataAccess
    {
        /// <summary>
        /// データファイルへの接続を作ります(開かずに返します)。
        /// </summary>
        public static SqlCeConnection CreateConnection(string filePath)
        {
            // The file is opened for both reading and writing, and the size limit the engine
            // allows for this file is set explicitly rather than left at the engine default.
            var builder = new SqlCeConnectionStringBuilder
            {
                DataSource = filePath,
                MaxDatabaseSize = 3800,
                FileMode = "Read Write"
            };
            return new SqlCeConnection(builder.ConnectionString);
        }
    }
}
