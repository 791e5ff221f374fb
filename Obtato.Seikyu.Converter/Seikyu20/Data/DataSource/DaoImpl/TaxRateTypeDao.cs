/*
 * DAO for the tax type table; its behaviour comes from InfoTableDaoBase<TaxRateType>.
 */
using Obtato.Seikyu.Converter.Seikyu20.Model;
using System.Data.SqlServerCe;

namespace Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.DaoImpl
{
    /// <summary>
    /// 税種別テーブルのDAO
    /// </summary>
    public class TaxRateTypeDao : InfoTableDaoBase<TaxRateType>, ITaxRateTypeDao
    {
        public TaxRateTypeDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError) 
            : base(con, tran, supressError) { }
    }
}
