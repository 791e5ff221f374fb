/*
 * Hands out DAOs resolved from the DI container and runs units of work inside one SQLite
 * transaction per data file. Transaction opens a connection and a transaction and records them in
 * thread-static fields, so a Transaction call made inside the action reuses them. It commits only
 * when neither the action nor any nested call failed. Nested calls flag failure in _rollbackOnly
 * instead of rolling back themselves. The outermost call logs any SQLiteException, shows the
 * message to the user and rethrows it as DataAccessException.
 */
using System;
using System.Data.SQLite;
using Slf;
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
        /// <summary>
        /// Serializes outermost transactions across threads; nested calls skip it because they run
        /// while the same thread's outer call already holds it.
        /// </summary>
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
            // CreateConnection returns a new, unopened connection on every call.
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
        /// 同じスレッドで実行中のトランザクション (入れ子のトランザクションはこれに加わる)
        /// </summary>
        [ThreadStatic]
        private static SQLiteTransaction _current;

        /// <summary>
        /// Paired with _current; a nested call joins only when the running transaction uses the
        /// same data file as this manager's engine.
        /// </summary>
        [ThreadStatic]
        private static string _currentDataSource;

        /// <summary>
        /// 入れ子のトランザクションが失敗した (外側もロールバックする)
        /// </summary>
        [ThreadStatic]
        private static bool _rollbackOnly;

        /// <summary>
        /// ログ出力に使用するILogger。
        /// </summary>
        [Dependency]
        public ILogger Logger { get; set; }

        /// <summary>
        /// データアクセスのエラーを利用者に知らせるメッセージ
        /// </summary>
        [Dependency]
        public IDataAccessErrorMessage Message { get; set; }

        /// <summary>
        /// トランザクション処理を実行します。処理が例外を投げるとロールバックして投げ直します。
        /// 同じデータソースのトランザクションの中から呼ばれたときは、その接続とトランザクションで実行し、
        /// コミットとロールバックは外側に任せます (失敗すれば外側もロールバックします)。
        /// SQLite のエラーはデータアクセス例外にして投げます。
        /// </summary>
        /// <param name="action">処理</param>
        public void Transaction(Action<IDaoFactory> action)
        {
            if (_current != null && _currentDataSource == _dbEngine.DataSource)
            {
                try
                {
                    // A nested call runs on the outer connection and transaction and never commits
                    // or rolls back; its exception propagates unchanged, and the outer catch rolls
                    // back and wraps it when it is a SQLiteException.
                    action.Invoke(_container.ResolveDaoFactory(_current.Connection, _current));
                }
                catch
                {
                    // Stays set even if the caller catches the rethrown exception, so the outer
                    // call still rolls back.
                    _rollbackOnly = true;
                    throw;
                }
                return;
            }
            lock (_lockObject)
            {
                try
                {
                    using (var connection = _dbEngine.CreateConnection())
                    {
                        connection.Open();
                        using (var transaction = connection.BeginTransaction())
                        {
                            // Set before the action runs, so nested Transaction calls on this
                            // thread can find it.
                            _current = transaction;
                            _currentDataSource = _dbEngine.DataSource;
                            _rollbackOnly = false;
                            try
                            {
                                action.Invoke(_container.ResolveDaoFactory(connection, transaction));
                                // Catches nested failures that the action swallowed; the
                                // DataAccessException thrown here is not a SQLiteException, so it
                                // is neither logged nor shown.
                                if (_rollbackOnly)
                                {
                                    throw new DataAccessException("入れ子のトランザクションが失敗したため、ロールバックしました。");
                                }
                                transaction.Commit();
                            }
                            catch
                            {
                                transaction.Rollback();
                                throw;
                            }
                            finally
                            {
                                // Cleared in every case, so the next call on this thread starts a
                                // new outermost transaction.
                                _current = null;
                                _currentDataSource = null;
                                _rollbackOnly = false;
                            }
                        }
                    }
                }
                catch (SQLiteException ex)
                {
                    // Logger and Message are property-injected and may be null, so each is checked
                    // before use.
                    if (Logger != null)
                    {
                        Logger.Error(ex, "DB エラー: ");
                    }
                    if (Message != null)
                    {
                        Message.Show();
                    }
                    throw new DataAccessException(ex.Message, ex);
                }
            }
        }
    }
}
