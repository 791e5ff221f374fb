/*
 * Base for the version 20 converters. It holds the data access object and SqlCe connection that
 * the caller sets, and runs raw SQL on a given connection, turning any failure into a
 * ConverterException.
 */
using System;
using System.Data.SqlServerCe;

using Obtato.Seikyu.Converter.Seikyu20;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.DataConvert.To20
{
    /// <summary>
    /// フォーマットバージョン20の変換クラスの基底クラスー
    /// </summary>
    internal class To20ConvertBase
    {
        /// <summary>
        /// 旧データベースに対するDataAccessプロパティー
        /// </summary>
        internal Seikyu20DataAccess Seikyu20DataAccess { get; set; }

        /// <summary>
        /// 旧データベースに対する接続プロパティー
        /// </summary>
        internal SqlCeConnection Seikyu20DBConnection { get; set; }

        /// <summary>
        /// クエリーを実行するメソッド
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="query"></param>
        protected void ExecuteNonQuery(SqlCeConnection conn, String query)
        {
            // The using block disposes the command after each statement. The connection is neither
            // opened nor closed here, so callers must pass an open one.
            using (SqlCeCommand command = new SqlCeCommand(query, conn))
            {
                try
                {
                    command.CommandType = System.Data.CommandType.Text;
                    command.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    // The original message is kept and the caught exception is attached as the
                    // inner exception, so the cause stays visible to the caller.
                    throw new ConverterException(ex.Message, ex);
                }
            }
        }
    }
}
