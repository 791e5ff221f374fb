/*
 * Holds the 15.1 data access object and SQL Server CE connection that a caller sets on each
 * converter, and runs plain text statements on a given connection. Any failure while running a
 * statement comes back as ConverterException.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using Obtato.Seikyu.Converter.Seikyu151;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.DataConvert.To151
{
    /// <summary>
    /// 15.1形式へのコンバータの基底クラス
    /// </summary>
    internal class To151ConvertBase
    {
        #region プロパティ

        /// <summary>
        /// 新請求君15.1のDataAccessを取得または設定する
        /// </summary>
        internal Seikyu151DataAccess Seikyu151DataAccess { get; set; }
        /// <summary>
        /// 新請求君15.1のDB接続情報
        /// </summary>
        internal SqlCeConnection Seikyu151DBConnection { get; set; }

        #endregion

        #region メソッド

        /// <summary>
        /// クエリを実行する。
        /// </summary>
        /// <param name="conn">データベースに対する接続</param>
        /// <param name="query">クエリ文</param>
        protected void ExecuteNonQuery(SqlCeConnection conn, string query)
        {
            // The command is disposed when the block ends, whether the statement succeeds or
            // fails; the connection stays open and stays with the caller.
            using (var command = new SqlCeCommand(query, conn))
            {
                try
                {
                    command.CommandType = CommandType.Text;
                    // The connection passed in must already be open, and the affected row count is
                    // discarded.
                    command.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    // The original message is kept and the exception is attached as inner, so
                    // callers can catch ConverterException alone.
                    throw new ConverterException(e.Message, e);
                }
            }
        }

        #endregion
    }
}
