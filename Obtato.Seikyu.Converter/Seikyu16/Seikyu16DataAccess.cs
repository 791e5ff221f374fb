/*
 * Opens Seikyu16 data and template files through SQL Server Compact and runs reads and writes
 * through DAOs taken from a Unity container. Callers create a connection, open it themselves, then
 * either ask GetQuery for an IQueryable or pass work to ExecuteAction, which wraps it in one
 * transaction. Container must be assigned before either call.
 */
namespace Obtato.Seikyu.Converter.Seikyu16
{
    using System;
    using System.Data.SqlServerCe;
    using System.Linq;
    using Unity;
    using Obtato.Seikyu.Converter.Seikyu16.Data.DataSource;
    using Obtato.Seikyu.Converter.Seikyu16.Data.DataSource.Core;

    /// <summary>
    /// 請求16(15.1.1 から変換したものを含む)のデータファイルへのアクセス。Dao は Container(Seikyu16 の BizLogicDataDIInitializer で初期化したもの)から取ります。
    /// </summary>
    public class Seikyu16DataAccess : IDisposable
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
            // BeginTransaction needs an open connection, and CreateConnection returns one that is
            // closed.
            using (var transaction = connection.BeginTransaction())
            {
                try
                {
                    action(new DaoFactory(Container, connection, transaction));
                    // Commit runs only when the action returns without throwing.
                    transaction.Commit();
                }
                catch
                {
                    transaction.Rollback();
                    // A bare throw keeps the original stack trace after the rollback.
                    throw;
                }
            }
        }

        /// <summary>
        /// Holds no resources; the caller owns and disposes the connection.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

namespace Obtato.Seikyu.Converter.Seikyu16
{
    using System.Data.SqlServerCe;
    using Obtato.Seikyu.Converter.Seikyu16.Data.DataSource;

    /// <summary>
    /// 請求16のテンプレートファイル(ConvertTemplate16.dat)へのアクセス。テンプレートは読むだけなので読み取り専用で開きます。
    /// </summary>
    public class Seikyu16TemplateDataAccess : Seikyu16DataAccess
    {
        /// <summary>
        /// テンプレートファイルへの読み取り専用の接続を作ります(開かずに返します)。
        /// </summary>
        public new static SqlCeConnection CreateConnection(string filePath)
        {
            // The new keyword hides the base method rather than overriding it, so only a call
            // through Seikyu16TemplateDataAccess gets the Read Only mode.
            // Seikyu16DataAccess.CreateConnection still returns the builder's settings without it.
            var builder = DataBaseEngine.CreateConnectionStringBuilder(filePath);
            builder.FileMode = "Read Only";
            return new SqlCeConnection(builder.ConnectionString);
        }
    }
}
