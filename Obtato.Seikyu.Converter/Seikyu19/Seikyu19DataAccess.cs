/*
 * Writes Seikyu19-format data files using the Seikyu20 data access types, running each batch of
 * DAO work inside one transaction on a connection that is already open.
 */
using System;
using System.Data.SqlServerCe;
using Unity;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.Core;

namespace Obtato.Seikyu.Converter.Seikyu19
{
    /// <summary>
    /// 請求19形式のデータファイルに書き込みます (19 の形式は 20 のデータアクセス層で扱います)。
    /// </summary>
    public class Seikyu19DataAccess
    {
        /// <summary>
        /// 請求20のデータアクセス層を登録したコンテナ
        /// </summary>
        public IUnityContainer Container { get; set; }

        /// <summary>
        /// 開いた接続のトランザクションの中で処理を実行します。
        /// 処理が例外を投げなければコミットし、投げればロールバックします。
        /// </summary>
        /// <param name="connection">開いた接続</param>
        /// <param name="action">トランザクションを共有する DAO を使う処理</param>
        public void ExecuteAction(SqlCeConnection connection, Action<IDaoFactory> action)
        {
            using (var transaction = connection.BeginTransaction())
            {
                // There is no catch: if the action throws, Commit is skipped and the transaction
                // is disposed uncommitted when the using block exits.
                action(Container.ResolveDaoFactory(connection, transaction));
                transaction.Commit();
            }
        }
    }

    /// <summary>
    /// 請求19形式のテンプレートファイルへのデータアクセス
    /// </summary>
    public class Seikyu19TemplateDataAccess
    {
    }
}
