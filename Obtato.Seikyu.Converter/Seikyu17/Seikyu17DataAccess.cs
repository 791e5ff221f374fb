/*
 * Gives Seikyu17 data files the same connection, query and transaction handling as
 * Seikyu16DataAccess, using the Seikyu18 data-layer namespaces for DataBaseEngine, IDao and
 * DaoFactory. Connections come back closed and belong to the caller, and Container must be
 * assigned before GetQuery or ExecuteAction. Seikyu17TemplateDataAccess adds nothing and does not
 * hide CreateConnection, so template files open through it with the builder's settings and no Read
 * Only override.
 */
namespace Obtato.Seikyu.Converter.Seikyu17
{
    using System;
    using System.Data.SqlServerCe;
    using System.Linq;
    using Unity;
    using Obtato.Seikyu.Converter.Seikyu18.Data.DataSource;
    using Obtato.Seikyu.Converter.Seikyu18.Data.DataSource.Core;

    /// <summary>
    /// 請求17のデータファイルへのアクセス。17のデータは請求18のデータ層で読み書きします。Dao は Container(Seikyu18 の BizLogicDataDIInitializer で初期化したもの)から取ります。
    /// </summary>
    public class Seikyu17DataAccess : IDisposable
    {
        /// <summary>
        /// Dao を登録したコンテナ
        /// </summary>
        public IUnityContainer Container { get; set; }

        /// <summary>
        /// データファイルへの接続を作ります(開かずに返します)。
        /// </summary>
        public static SqlCeConnection CreateConnection(string filePath)
        {
            return new SqlCeConnection(DataBaseEngine.CreateConnectionStringBuilder(filePath).ConnectionString);
        }

        /// <summary>
        /// 接続のデータを読むクエリを返します。
        /// </summary>
        public IQueryable<TModel> GetQuery<TModel, TDao>(SqlCeConnection connection) where TDao : IDao<TModel>
        {
            return Container.ResolveDao<TDao>(connection).GetQuery();
        }

        /// <summary>
        /// 一つのトランザクションで処理を行います。例外のときはロールバックして投げ直します。
        /// </summary>
        public void ExecuteAction(SqlCeConnection connection, Action<DaoFactory> action)
        {
            // The using block disposes the transaction even when Commit or Rollback throws.
            using (var transaction = connection.BeginTransaction())
            {
                try
                {
                    action(new DaoFactory(Container, connection, transaction));
                    transaction.Commit();
                }
                catch
                {
                    transaction.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Holds no resources, and disposing does not close connections made by CreateConnection.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

namespace Obtato.Seikyu.Converter.Seikyu17
{
    /// <summary>
    /// 請求17のテンプレートファイルへのアクセス。
    /// </summary>
    public class Seikyu17TemplateDataAccess : Seikyu17DataAccess
    {
    }
}
