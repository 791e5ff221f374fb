/*
 * DAO for the product information table; its behaviour comes from InfoTableDaoBase<ProductInfo>.
 */
using Obtato.Seikyu.Converter.Seikyu20.Model;
using System.Data.SqlServerCe;

namespace Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.DaoImpl
{
    /// <summary>
    /// 品目情報テーブルのDAO
    /// </summary>
    public class ProductInfoDao : InfoTableDaoBase<ProductInfo>, IProductInfoDao
    {
        public ProductInfoDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError) 
            : base(con, tran, supressError) { }
    }
}
