/*
 * Holds the data-access objects and the two SQL Server Compact connections, for the 1.8 source and
 * the 1.9 target, that the derived converters use. Callers set these properties before Convert is
 * called. The two helpers run a text SQL statement on the connection they are given, one of them
 * with named parameters. Both rethrow any failure as ConverterException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using Obtato.Seikyu.Converter.Seikyu18.Data.DataSource.Criteria;
using Obtato.Seikyu.Converter.Seikyu18.Data.HQL;
using Obtato.Seikyu.Converter.Seikyu18.Model;
using Obtato.Seikyu.Converter.Seikyu20.Data.HQL;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource;
using Obtato.Seikyu.Converter.Utilities;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.DataConvert.To19
{
    class To19ConvertBase 
    {
        /// <summary>
        /// Reads the 1.8 models, with queries issued on Seikyu18DBConnection.
        /// </summary>
        internal Converter.Seikyu18.Seikyu18DataAccess Seikyu18DataAccess { get; set; }

        /// <summary>
        /// Writes the converted models through Seikyu19DBConnection.
        /// </summary>
        internal Converter.Seikyu19.Seikyu19DataAccess Seikyu19DataAccess { get; set; }

        internal SqlCeConnection Seikyu18DBConnection { get; set; }

        internal SqlCeConnection Seikyu19DBConnection { get; set; }
                
        #region DBアクセス制御

        /// <summary>
        ///   SQLステートメントを実行
        /// </summary>
        /// <param name="query"></param>
        protected void ExecuteNonQuery(SqlCeConnection conn, string query)
        {
            // The command is disposed after use, but the connection is neither opened nor closed
            // here.
            using (var cmd = new SqlCeCommand(query, conn))
            {
                try
                {
                    cmd.CommandType = CommandType.Text;
                    // The affected-row count is discarded, so a statement that matches no rows
                    // still counts as success.
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    // 変換例外に変換して発生
                    throw new ConverterException(ex.Message, ex);
                }
            }
        }

        /// <summary>
        ///   SQLステートメントを実行
        /// </summary>
        /// <param name="query"></param>
        protected void ExecuteNonQueryWithParameters(SqlCeConnection conn, string query, List<KeyValuePair<string, object>> paramObjects)
        {
            using (var cmd = new SqlCeCommand(query, conn))
            {
                try
                {
                    cmd.CommandType = CommandType.Text;
                    // A null list throws inside the try and so also surfaces as
                    // ConverterException.
                    paramObjects.ForEach(x =>
                    {
                        // Each key must match a placeholder in the query, for example "@ID".
                        // AddWithValue infers the parameter type from the value.
                        cmd.Parameters.AddWithValue(x.Key, x.Value);
                    });

                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    // 変換例外に変換して発生
                    throw new ConverterException(ex.Message, ex);
                }
            }
        }

        #endregion
    }
}
