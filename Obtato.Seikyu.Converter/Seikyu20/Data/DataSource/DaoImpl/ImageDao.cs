/*
 * DAO for the image table, built on InfoTableDaoBase<Image> and adding no members of its own.
 */
using Obtato.Seikyu.Converter.Seikyu20.Model;
using System.Data.SqlServerCe;

namespace Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.DaoImpl
{
    /// <summary>
    /// 画像テーブルのDAO
    /// </summary>
    public class ImageDao : InfoTableDaoBase<Image>, IImageDao
    {
        public ImageDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError) 
            : base(con, tran, supressError) { }
    }
}
