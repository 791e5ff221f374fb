/*
 * Creates LINQ to SQL contexts bound to an existing SQL Server Compact connection and transaction,
 * for table queries that only read.
 */
namespace Obtato.Seikyu.Converter.Seikyu16.Data.DataSource.Core
{
    using System.Data.Linq;
    using System.Data.SqlServerCe;

    /// <summary>
    /// LINQ to SQL のコンテキストを作ります。
    /// </summary>
    public static class DataContextHelper
    {
        /// <summary>
        /// 接続とトランザクションに結び付いた読み取り用のコンテキストを作ります。
        /// </summary>
        public static DataContext CreateDataContext(SqlCeConnection con, SqlCeTransaction tran)
        {
            // Queries run inside the caller's transaction. With object tracking off, results are
            // not tracked and SubmitChanges throws, so this context can only read.
            return new DataContext(con)
            {
                Transaction = tran,
                ObjectTrackingEnabled = false
            };
        }
    }
}
