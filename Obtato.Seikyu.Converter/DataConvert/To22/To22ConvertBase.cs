/*
 * Holds the data-access objects and SQLite connections for the main and template databases that
 * converters work against. It also provides a helper that runs a parameterized statement returning
 * no rows. These properties are only read here, so the caller must assign them before a converter
 * runs.
 */
using System;
using System.Data;
using System.Data.SQLite;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.DataConvert.To22
{
    /// <summary>
    /// Version 21.0 → 22.0 のデータベースの更新を行うクラスを提供します。
    /// </summary>
    internal class To22ConvertBase
    {
        internal Seikyu22.Seikyu22DataAccess Seikyu22DataAccess { get; set; }

        internal SQLiteConnection Seikyu22DBConnection { get; set; }

        internal Seikyu22.Seikyu22DataAccess Seikyu22TemplateDataAccess { get; set; }
        
        internal SQLiteConnection Seikyu22TemplateDBConnection { get; set; }

        /// <summary>
        /// クエリ結果を返さないクエリの実行
        /// </summary>
        protected void ExecuteNonQuery(SQLiteConnection conn, string query, SQLiteParameter[] parameters = null)
        {
            // The using block disposes only the command; the connection is left to the caller.
            using (var cmd = new SQLiteCommand(query, conn))
            {
                try
                {
                    cmd.CommandType = CommandType.Text;
                    // With null parameters, which is the default, the statement runs with nothing
                    // bound.
                    if (parameters != null)
                    {
                        cmd.Parameters.AddRange(parameters);
                    }

                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    // Any failure, from binding or execution, is rethrown as ConverterException
                    // with the original kept as the inner exception.
                    throw new ConverterException(ex.Message, ex);
                }
            }
        }
    }
}
