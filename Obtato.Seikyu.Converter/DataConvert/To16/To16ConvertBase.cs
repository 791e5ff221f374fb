/*
 * Base for the 16-format converters. It holds two pairs of settings: a data access object and SQL
 * Server CE connection for the data file, and a second pair for the template database.
 * ExecuteNonQuery runs a text statement on whichever connection is passed in and wraps any failure
 * in ConverterException.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using Obtato.Seikyu.Converter.Seikyu16;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.DataConvert.To16
{
    /// <summary>
    /// 16形式へのコンバータの基底クラス
    /// </summary>
    internal class To16ConvertBase
    {
        #region プロパティ

        /// <summary>
        /// 新請求君16のDataAccessを取得または設定する
        /// </summary>
        internal Seikyu16DataAccess Seikyu16DataAccess { get; set; }
        /// <summary>
        /// 新請求君16のDB接続情報
        /// </summary>
        internal SqlCeConnection Seikyu16DBConnection { get; set; }
        /// <summary>
        /// 新請求君16雛型のDataAccessを取得または設定する
        /// </summary>
        internal Seikyu16TemplateDataAccess Seikyu16TemplateDataAccess { get; set; }
        /// <summary>
        /// 新請求君16雛型のDB接続情報
        /// </summary>
        internal SqlCeConnection Seikyu16TemplateDBConnection { get; set; }

        #endregion

        #region メソッド

        /// <summary>
        /// クエリを実行する。
        /// </summary>
        /// <param name="conn">データベースに対する接続</param>
        /// <param name="query">クエリ文</param>
        protected void ExecuteNonQuery(SqlCeConnection conn, string query)
        {
            // The command is disposed when the block ends, whether or not the statement succeeds;
            // the connection itself is not closed and stays with the caller.
            using (var command = new SqlCeCommand(query, conn))
            {
                try
                {
                    command.CommandType = CommandType.Text;
                    // The connection must already be open, and the affected row count is
                    // discarded, so an UPDATE matching no rows passes silently.
                    command.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    // The original message and exception are kept, so callers handle one exception
                    // type for any database failure here.
                    throw new ConverterException(e.Message, e);
                }
            }
        }

        #endregion
    }
}
