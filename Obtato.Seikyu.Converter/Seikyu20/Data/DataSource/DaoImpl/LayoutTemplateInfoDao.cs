/*
 * DAO for the layout template information table; its behaviour comes from
 * InfoTableDaoBase<LayoutTemplateInfo>.
 */
using Obtato.Seikyu.Converter.Seikyu20.Model;
using System.Data.SqlServerCe;

namespace Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.DaoImpl
{
    /// <summary>
    /// 帳票テンプレート情報テーブルのDAO
    /// </summary>
    public class LayoutTemplateInfoDao : InfoTableDaoBase<LayoutTemplateInfo>, ILayoutTemplateInfoDao
    {
        public LayoutTemplateInfoDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError) 
            : base(con, tran, supressError) { }
    }
}
