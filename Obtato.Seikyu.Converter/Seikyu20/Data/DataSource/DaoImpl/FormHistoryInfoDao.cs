/*
 * DAO for the form history information table, relying entirely on
 * InfoTableDaoBase<FormHistoryInfo>.
 */
using Obtato.Seikyu.Converter.Seikyu20.Model;
using System.Data.SqlServerCe;

namespace Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.DaoImpl
{
    /// <summary>
    /// 様式履歴情報テーブルのDAO
    /// </summary>
    public class FormHistoryInfoDao : InfoTableDaoBase<FormHistoryInfo>, IFormHistoryInfoDao
    {
        /// <summary>
        /// Only forwards the connection, transaction and error flag to the base class.
        /// </summary>
        public FormHistoryInfoDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError) 
            : base(con, tran, supressError) { }
    }
}
