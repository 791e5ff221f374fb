/*
 * Tracks one process-wide current data file in static state and hands out unopened SqlCe
 * connections built from a shared connection-string builder. ChangeCurrentDataSource and
 * ReleaseCurrentDataSource swap that static path, keep a dummy connection open on it and clear
 * every cache registered in the Unity container. Each instance copies a path when it is
 * constructed, so a later switch never redirects an existing instance.
 */
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.Cache;
using Unity;
using Unity.Injection;
using Obtato.Seikyu.BizLogic.DI;
using System.Data;
using System.Data.SqlServerCe;

namespace Obtato.Seikyu.Converter.Seikyu20.Data.DataSource
{
	/// <summary>
	/// データベースエンジンです。
	/// </summary>
	public class DataBaseEngine
	{
		/// <summary>
		/// Sql Ce の修復機能は、接続がひとつもない場合に動作したため、
		/// 常時接続することであふれるセキュリティリスクをダミー接続で回避
		/// </summary>
		private static SqlCeConnection _currentDummyConnection = null;
		/// <summary>
		/// 現在のデータソース
		/// </summary>
		private static string _currentDataSource = null;
		/// <summary>
		/// 使用するデータソース
		/// </summary>
		private string _dataSource;

		/// <summary>
		/// 現在のデータソースを取得します。
		/// </summary>
		public static string CurrentDataSource { get { return _currentDataSource; } }

		/// <summary>
		/// 現在のデータソースのダミー接続を取得します。
		/// </summary>
		public static bool IsOpenDummyConnection
		{
			get
			{
				if (_currentDummyConnection == null) return false;

				// False also when the last open attempt failed after the object was created,
				// because OpenDummyConnection swallows the exception and leaves the closed
				// connection in the field.
				return _currentDummyConnection.State == ConnectionState.Open;
			}
		}

		/// <summary>
		/// 現在のデータソースを変更します。
		/// </summary>
		/// <param name="datasource">データソース</param>
		public static void ChangeCurrentDataSource(string datasource)
		{
			// The old dummy connection is closed before the path changes and the new one is opened
			// on the new path; caches are cleared last so no value read from the old file survives
			// the switch.
			CloseDummyConnection();
			_currentDataSource = datasource;
			OpenDummyConnection();
			ClearCache();
		}

		/// <summary>
		/// 現在のデータソースを解放します。
		/// </summary>
		public static void ReleaseCurrentDataSource()
		{
			CloseDummyConnection();
			_currentDataSource = null;
			ClearCache();
		}

		/// <summary>
		/// キャッシュをクリアします。
		/// </summary>
		private static void ClearCache()
		{
			var caches = UnitySingleton.Instance.Container.ResolveAll<IKeyValueDataCache>();
			foreach (var cache in caches)
			{
				cache.Clear();
			}
		}

		/// <summary>
		/// 初期化します。
		/// </summary>
		[InjectionConstructor]
		public DataBaseEngine()
		{
			// Unity uses this parameterless constructor, so resolving the engine before
			// ChangeCurrentDataSource has run fails here.
			if (string.IsNullOrEmpty(_currentDataSource))
			{
				throw new DataAccessException("カレントのデータソースが初期化されていません。");
			}
			_dataSource = _currentDataSource;
		}

		/// <summary>
		/// 初期化します。
		/// </summary>
		/// <param name="dataSource">データソース</param>
		public DataBaseEngine(string dataSource)
		{
			// Uses the given path without touching the static current path or the dummy
			// connection, yet still clears all shared caches.
			_dataSource = dataSource;
			ClearCache();
		}

		/// <summary>
		/// 現在のデータソースに対してダミー接続を開きます。
		/// </summary>
		private static void OpenDummyConnection()
		{
			try
			{
				var csBuilder = CreateConnectionStringBuilder(_currentDataSource);
				_currentDummyConnection = new SqlCeConnection(csBuilder.ConnectionString);
				_currentDummyConnection.Open();
			}
			catch
			{
				// ダミー接続なので、例外は無視
			}
		}

		/// <summary>
		/// 現在のデータソースのダミー接続を閉じます。
		/// </summary>
		private static void CloseDummyConnection()
		{
			try
			{
				if (_currentDummyConnection != null)
				{
					// If Close throws, the field is not reset to null and keeps the old connection
					// object.
					_currentDummyConnection.Close();
					_currentDummyConnection = null;
				}
			}
			catch
			{
				// ダミー接続なので、例外は無視
			}
		}

		/// <summary>
		/// 接続を取得します。
		/// </summary>
		/// <returns>接続</returns>
		public SqlCeConnection CreateConnection()
		{
			// The connection is returned unopened; the caller opens and disposes it.
			var csBuilder = CreateConnectionStringBuilder(_dataSource);
			return new SqlCeConnection(csBuilder.ConnectionString);
		}

		/// <summary>
		/// 接続文字列ビルダーを取得します。
		/// </summary>
		/// <param name="dataSource">データソース</param>
		/// <returns>接続文字列ビルダー</returns>
		public static SqlCeConnectionStringBuilder CreateConnectionStringBuilder(string dataSource)
		{
			// DataBaseSchema and the dummy connection use this same builder, so every connection
			// to a file gets these size and file-mode settings.
			return new SqlCeConnectionStringBuilder
			{
				DataSource = dataSource,
				MaxDatabaseSize = 3800,
				FileMode = "Read Write"
			};
		}
	}
}
