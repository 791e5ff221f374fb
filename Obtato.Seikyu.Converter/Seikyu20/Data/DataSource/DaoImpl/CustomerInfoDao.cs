/*
 * DAO for the customer information table; its behaviour comes from InfoTableDaoBase<CustomerInfo>.
 */
using Obtato.Seikyu.Converter.Seikyu20.Model;
using System.Data.SqlServerCe;

namespace Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.DaoImpl
{
    /// <summary>
    /// お客様情報テーブルのDAO
    /// </summary>
    public class CustomerInfoDao : InfoTableDaoBase<CustomerInfo>, ICustomerInfoDao
    {
        /// <summary>
        /// The parameter names con, tran and supressError must stay as they are, because Unity
        /// overrides them by name.
        /// </summary>
        public CustomerInfoDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError) 
            : base(con, tran, supressError) { }
    }
}
