using System.Data.Linq;
using System.Data.SqlServerCe;

namespace Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.Core
{
    /// <summary>
    /// LINQ to SQL のコンテキストを作成します。
    /// </summary>
    public static class DataContextHelper
    {
        /// <summary>
        /// 接続とトランザクションを使うコンテキストを作成します。
        /// テーブルとの対応はモデルの Table / Column 属性で決まります。
        /// </summary>
        /// <param name="con">接続</param>
        /// <param name="tran">トランザクション (なければ null)</param>
        /// <returns>コンテキスト</returns>
        public static DataContext CreateDataContext(SqlCeConnection con, SqlCeTransaction tran)
        {
            var context = new DataContext(con)
            {
                ObjectTrackingEnabled = false
            };
            if (tran != null)
            {
                context.Transaction = tran;
            }
            return context;
        }
    }
}
