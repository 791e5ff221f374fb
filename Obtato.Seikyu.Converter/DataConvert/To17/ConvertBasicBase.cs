/*
 * Holds the data access objects and the SQL CE connections for both databases, together with the
 * Unity container. These are set through properties by the caller, not here. ExecuteNonQuery runs
 * raw SQL on a given connection and turns any failure into a ConverterException. The abstract
 * subclass adds the Convert step that each converter implements.
 */
using System;
using System.Data;

using System.Data.SqlServerCe;

using Unity;

using Obtato.Seikyu.Converter.Seikyu16;
using Obtato.Seikyu.Converter.Seikyu17;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.DataConvert.To17
{
    /// <summary>
    /// 17版コンバータ基礎クラス
    /// </summary>
    internal class To17ConvertBase
    {
        /// <summary>
        /// 16版請求システムのSQLデータアクセス
        /// </summary>
        internal Seikyu16DataAccess Seikyu16DataAccess
        {
            get;
            set;
        }

        /// <summary>
        /// 17版請求システムのSQLデータアクセス
        /// </summary>
        internal Seikyu17DataAccess Seikyu17DataAccess
        {
            get;
            set;
        }

        /// <summary>
        /// 16版請求システムのSQLデータベース
        /// </summary>
        internal SqlCeConnection Seikyu16DBConnection
        {
            get;
            set;
        }

        /// <summary>
        /// 17版請求システムのSQLデータベース
        /// </summary>
        internal SqlCeConnection Seikyu17DBConnection
        {
            get;
            set;
        }

        /// <summary>
        /// Unityコンテナー
        /// </summary>
        internal IUnityContainer UnityContainer
        {
            get;
            set;
        }

        /// <summary>
        /// Executes the non query.
        /// </summary>
        /// <param name="conn">The conn.</param>
        /// <param name="query">The query.</param>
        protected void ExecuteNonQuery(SqlCeConnection conn, string query)
        {
            // The command is disposed here, but the connection is neither opened nor closed, so
            // the caller must pass a connection that is already open.
            using (SqlCeCommand cmd = new SqlCeCommand(query, conn))
            {
                try
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();

                }
                catch (Exception e)
                {
                    // The original exception is kept as the inner exception, and its message is
                    // copied to the new one.
                    throw new ConverterException(e.Message, e);
                }
            }
        }
    }

    /// <summary>
    /// 17版コンバータ基礎クラス(変換処理)
    /// </summary>
    internal abstract class To17ConvertBasicBase : To17ConvertBase
    {
        /// <summary>
        /// データを変換する
        /// </summary>
        internal abstract void Convert();
    }
}
