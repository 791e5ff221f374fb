using System;
using Unity;
using Obtato.Seikyu.BizLogic.Data.DataSource.Core;

namespace Obtato.Seikyu.BizLogic.Data.DataSource
{
    /// <summary>
    /// DAOのマネージャーです。
    /// </summary>
    public class DaoManager : IDaoManager
    {
        private IUnityContainer _container;
        private DataBaseEngine _dbEngine;
        private readonly object _lockObject = new object(); // トランザクションに排他ロックをかける

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="container">DIコンテナ</param>
        /// <param name="dbEngine">データベースエンジン</param>
        public DaoManager(IUnityContainer container, DataBaseEngine dbEngine)
        {
            _container = container;
            _dbEngine = dbEngine;
        }

        /// <summary>
        /// DAOを取得します。DAO はそれぞれ自分の接続を持ちます。
        /// </summary>
        public T GetDao<T>() where T : IDao
        {
            return _container.ResolveDao<T>(_dbEngine.CreateConnection());
        }

        /// <summary>
        /// DAOを取得します。
        /// </summary>
        /// <param name="supressError">エラー発生時にダイアログを表示しない場合、true</param>
        public T GetDao<T>(bool supressError) where T : IDao
        {
            return _container.ResolveDao<T>(_dbEngine.CreateConnection(), supressError);
        }

        /// <summary>
        /// トランザクション処理を実行します。処理が例外を投げるとロールバックして投げ直します。
        /// </summary>
        /// <param name="action">処理</param>
        public void Transaction(Action<IDaoFactory> action)
        {
            lock (_lockObject)
            {
                using (var connection = _dbEngine.CreateConnection())
                {
                    connection.Open();
                    using (var transaction = connection.BeginTransaction())
                    {
                        try
                        {
                            action.Invoke(_container.ResolveDaoFactory(connection, transaction));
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
    }
}
