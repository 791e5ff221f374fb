/*
 * Hands out DAOs and runs transactions against the single data file of its DataBaseEngine. GetDao
 * passes a new unopened connection to the container extension on each call, so separate DAOs never
 * share a connection. Transaction instead opens one connection and one transaction, and gives the
 * action a factory whose DAOs all use them.
 */
using System;
using Obtato.Seikyu.Converter.Seikyu16.Data.DataSource.Core;
using Unity;

namespace Obtato.Seikyu.Converter.Seikyu16.Data.DataSource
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
		/// DAOを取得します。
		/// </summary>
		/// <typeparam name="T">DAOの型</typeparam>
		/// <returns>DAO</returns>
		public T GetDao<T>() where T : IDao
		{
			return _container.ResolveDao<T>(_dbEngine.CreateConnection());
		}

		/// <summary>
		/// DAOを取得します。
		/// </summary>
		/// <typeparam name="T">DAOの型</typeparam>
		/// <param name="supressError">エラー発生に暗黙ダイアログを表示しない場合、true (DataSource.DaoTest用のフラグ）</param>
		/// <returns></returns>
		public T GetDao<T>(bool supressError) where T : IDao
		{
			return _container.ResolveDao<T>(_dbEngine.CreateConnection(), supressError);
		}

		/// <summary>
		/// トランザクション処理を実行します。
		/// </summary>
		/// <param name="action">処理</param>
		public void Transaction(Action<IDaoFactory> action)
		{
			// The lock only serialises Transaction calls on this instance; DAOs obtained from
			// GetDao are not blocked by it.
			lock (_lockObject)
			{
				using (var connection = _dbEngine.CreateConnection())
				{
					connection.Open();
					using (var transaction = connection.BeginTransaction())
					{
						try
						{
							// DAOs from the factory share the connection and transaction, which
							// are disposed when this method returns, so the action must not keep
							// them.
							action.Invoke(_container.ResolveDaoFactory(connection, transaction));
							// Commit happens only if the action returns normally; any exception
							// rolls back and is rethrown unchanged.
							transaction.Commit();
						}
						catch
						{
							if (transaction != null)
							{
								transaction.Rollback();
							}
							throw;
						}
					}
				}
			}
		}
	}
}
