/*
 * Base for steps that update, in place, a working database already converted to the 18 format,
 * using the SQL Server Compact connection and the 18 data access object set on the instance.
 * Subclasses implement Convert and can run raw SQL with ExecuteNonQuery, which turns any failure
 * into ConverterException.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;

using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.DataConvert.To18
{
    /// <summary>
    /// 18形式へのコンバータの基底クラス(18形式に変えた作業ファイルをその場で更新する)
    /// </summary>
    internal abstract class To18ConvertBasicBase
    {
        /// <summary>
        /// 18版請求システムのデータアクセス
        /// </summary>
        internal Converter.Seikyu18.Seikyu18DataAccess Seikyu18DataAccess { get; set; }

        /// <summary>
        /// 18版請求システムのデータベース
        /// </summary>
        internal SqlCeConnection Seikyu18DBConnection { get; set; }

        /// <summary>
        /// データを変換する
        /// </summary>
        internal abstract void Convert();

        /// <summary>
        /// SQLステートメントを実行します。
        /// </summary>
        /// <param name="conn">開いた接続</param>
        /// <param name="query">SQL</param>
        protected void ExecuteNonQuery(SqlCeConnection conn, string query)
        {
            // The command is disposed after running; the connection passed in must already be open
            // and stays open afterwards.
            using (var cmd = new SqlCeCommand(query, conn))
            {
                try
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    // 変換例外に変換して発生
                    throw new ConverterException(ex.Message, ex);
                }
            }
        }
    }
}
