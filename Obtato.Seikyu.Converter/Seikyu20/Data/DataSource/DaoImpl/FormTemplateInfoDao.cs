/*
 * DAO for the form template information table; its reads and writes come from
 * InfoTableDaoBase<FormTemplateInfo>.
 */
using Obtato.Seikyu.Converter.Seikyu20.Model;
using System.Data.SqlServerCe;

namespace Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.DaoImpl
{
    /// <summary>
    /// 様式テンプレート情報テーブルのDAO
    /// </summary>
    public class FormTemplateInfoDao : InfoTableDaoBase<FormTemplateInfo>, IFormTemplateInfoDao
    {
        public FormTemplateInfoDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError) 
            : base(con, tran, supressError) { }
    }
}
