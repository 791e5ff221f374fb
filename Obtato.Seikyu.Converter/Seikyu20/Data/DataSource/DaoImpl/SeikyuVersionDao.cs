/*
 * DAO for the version table; its behaviour comes from InfoTableDaoBase<SeikyuVersion>.
 */
using Obtato.Seikyu.Converter.Seikyu20.Model;
using System.Data.SqlServerCe;

namespace Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.DaoImpl
{
    /// <summary>
    /// 請求書バージョンテーブルのDAO
    /// </summary>
    public class SeikyuVersionDao : InfoTableDaoBase<SeikyuVersion>, ISeikyuVersionDao
    {
        public SeikyuVersionDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError) 
            : base(con, tran, supressError) { }
    }
}
