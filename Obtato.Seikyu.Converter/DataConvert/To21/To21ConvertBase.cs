/*
 * Base for the version 21 converters. It holds the version 20 SqlCe source and the version 21
 * SQLite target, each as a data access object plus a connection that the caller sets before
 * Convert. Its helper runs one SQL statement on the SQLite side, with optional parameters, and
 * wraps any failure in a ConverterException.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Data.SqlServerCe;

using Obtato.Seikyu.Converter.Seikyu20;
using Obtato.Seikyu.Converter.Seikyu21;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.DataConvert.To21
{
    /// <summary>
    /// フォーマットバージョン21の変換クラスの基底クラスー
    /// </summary>
    internal class To21ConvertBase
    {
        /// <summary>
        /// 旧データベースに対するDataAccessプロパティー
        /// </summary>
        internal Seikyu20DataAccess Seikyu20DataAccess { get; set; }
        /// <summary>
        /// 新データベースに対するDataAccessプロパティー
        /// </summary>
        internal Seikyu21DataAccess Seikyu21DataAccess { get; set; }

        /// <summary>
        /// 旧データベースに対する接続プロパティー
        /// </summary>
        internal SqlCeConnection Seikyu20DBConnection { get; set; }
        /// <summary>
        /// 新データベースに対する接続プロパティー
        /// </summary>
        internal SQLiteConnection Seikyu21DBConnection { get; set; }

        /// <summary>
        /// クエリー実行メソッドー
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="query"></param>
        /// <param name="parameters"></param>
        protected void ExecuteNonQuery(SQLiteConnection conn, String query, System.Data.SQLite.SQLiteParameter[] parameters = null)
        {

            // The command is disposed after each call. The connection is not opened here, so it
            // must already be open.
            using (SQLiteCommand command = new SQLiteCommand(query, conn))
            {
                try
                {
                    command.CommandType = System.Data.CommandType.Text;

                    // With no parameters passed, the default null skips binding, so the query must
                    // then contain no @ placeholders.
                    if (parameters != null)
                    {
                        command.Parameters.AddRange(parameters);
                    }

                    command.ExecuteNonQuery();

                }
                catch (Exception ex)
                {
                    // The message and the inner exception are kept for the caller.
                    throw new ConverterException(ex.Message, ex);
                }
            }
        }
    }
}
