/*
 * DAO over FormInfo records; all data access is inherited from InfoTableDaoBase<FormInfo>.
 */
using Obtato.Seikyu.Converter.Seikyu20.Model;
using System.Data.SqlServerCe;

namespace Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.DaoImpl
{
    public class FormInfoDao : InfoTableDaoBase<FormInfo>, IFormInfoDao
    {
        public FormInfoDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError)
            : base(con, tran, supressError)
        {
        }
    }
}
