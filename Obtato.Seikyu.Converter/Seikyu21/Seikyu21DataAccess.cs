using System;
using System.Data.SQLite;
using System.Linq;
using Unity;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.Data.DataSource.Core;

namespace Obtato.Seikyu.Converter.Seikyu21
{
    /// <summary>
    /// 請求21形式 (SQLite) のデータファイルへのアクセス。
    /// 21形式のデータは現行のモデルと現行のデータアクセス層 (Obtato.Seikyu.BizLogic.Data) で扱います。
    /// Dao は Container (現行のデータアクセス層を登録したアプリケーションのコンテナ) から、渡した接続で作ります。
    /// </summary>
    public class Seikyu21DataAccess
    {
        /// <summary>
        /// 現行のデータアクセス層を登録したコンテナ
        /// </summary>
        public IUnityContainer Container { get; set; }

        /// <summary>
        /// データファイルへの接続を作成します (開くのは呼び出し元)。
        /// </summary>
        /// <param name="filePath">データファイルのパス</param>
        /// <returns>接続</returns>
        public static SQLiteConnection CreateConnection(string filePath)
        {
            return new SQLiteConnection(DataBaseEngine.CreateConnectionStringBuilder(filePath).ConnectionString);
        }

        /// <summary>
        /// 接続を使う DAO でクエリを取得します。
        /// </summary>
        /// <typeparam name="TModel">モデルの型</typeparam>
        /// <typeparam name="TDao">DAO の型 (IDao&lt;TModel&gt;)</typeparam>
        /// <param name="connection">開いた接続</param>
        /// <returns>クエリ</returns>
        public IQueryable<TModel> GetQuery<TModel, TDao>(SQLiteConnection connection) where TDao : IDao<TModel>
        {
            return Container.ResolveDao<TDao>(connection).GetQuery();
        }

        /// <summary>
        /// 開いた接続のトランザクションの中で処理を実行します。
        /// 処理が例外を投げなければコミットし、投げればロールバックして投げ直します。
        /// </summary>
        /// <param name="connection">開いた接続</param>
        /// <param name="action">トランザクションを共有する DAO を使う処理</param>
        public void ExecuteAction(SQLiteConnection connection, Action<IDaoFactory> action)
        {
            using (var transaction = connection.BeginTransaction())
            {
                try
                {
                    action(Container.ResolveDaoFactory(connection, transaction));
                    transaction.Commit();
                }
                catch
                {
                    transaction.Rollback();
                    throw;
                }
            }
        }
    }
}
