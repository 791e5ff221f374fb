/*
 * Tracks the path of the SQLite data file in use and creates connections to it. The static methods
 * set or release a process-wide path and, in doing so, empty every registered key-value cache. An
 * engine built by the container copies that path when it is constructed, while the string
 * constructor uses the path it is given. Connections are always built from
 * CreateConnectionStringBuilder, which DataBaseSchema also uses when it creates new files.
 */
using System.Data.SQLite;
using Unity;
using Unity.Injection;
using Obtato.Seikyu.BizLogic.Data.DataSource.Cache;
using Obtato.Seikyu.BizLogic.DI;

namespace Obtato.Seikyu.BizLogic.Data.DataSource
{
    /// <summary>
    /// データベースエンジンです。データはひとつの SQLite ファイルにあります。
    /// </summary>
    public class DataBaseEngine
    {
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
        /// 現在のデータソースを変更します。
        /// </summary>
        /// <param name="datasource">データソース</param>
        public static void ChangeCurrentDataSource(string datasource)
        {
            _currentDataSource = datasource;
            // Cleared so that values cached while the previous path was current are not kept.
            ClearCache();
        }

        /// <summary>
        /// 現在のデータソースを解放します。
        /// </summary>
        public static void ReleaseCurrentDataSource()
        {
            // From here on, the parameterless constructor throws until ChangeCurrentDataSource is
            // called again.
            _currentDataSource = null;
            ClearCache();
            // 接続プールに残った接続がファイルを掴まないようにする
            SQLiteConnection.ClearAllPools();
        }

        /// <summary>
        /// キャッシュをクリアします。
        /// </summary>
        private static void ClearCache()
        {
            var container = UnitySingleton.Instance.Container;
            // With no container there is nothing to clear, so the method returns without error.
            if (container == null)
            {
                return;
            }
            var caches = container.ResolveAll<IKeyValueDataCache>();
            foreach (var cache in caches)
            {
                cache.Clear();
            }
        }

        /// <summary>
        /// 現在のデータソースで初期化します。
        /// </summary>
        [InjectionConstructor]
        public DataBaseEngine()
        {
            if (string.IsNullOrEmpty(_currentDataSource))
            {
                throw new DataAccessException("カレントのデータソースが初期化されていません。");
            }
            // The path is copied, so an engine keeps its file even if the current data source
            // changes later.
            _dataSource = _currentDataSource;
        }

        /// <summary>
        /// 初期化します。
        /// </summary>
        /// <param name="dataSource">データソース</param>
        public DataBaseEngine(string dataSource)
        {
            _dataSource = dataSource;
            // Unlike the parameterless constructor, this constructor clears the caches every time
            // an engine is built.
            ClearCache();
        }

        /// <summary>
        /// 使用するデータソースを取得します。
        /// </summary>
        public string DataSource { get { return _dataSource; } }

        /// <summary>
        /// 接続を取得します (開くのは呼び出し元)。
        /// </summary>
        /// <returns>接続</returns>
        public SQLiteConnection CreateConnection()
        {
            return new SQLiteConnection(CreateConnectionStringBuilder(_dataSource).ConnectionString);
        }

        /// <summary>
        /// 接続文字列ビルダーを取得します。
        /// </summary>
        /// <param name="dataSource">データソース</param>
        /// <returns>接続文字列ビルダー</returns>
        public static SQLiteConnectionStringBuilder CreateConnectionStringBuilder(string dataSource)
        {
            // FailIfMissing makes opening a missing file throw instead of creating an empty one,
            // which is why CreateTables calls CreateFile first; BinaryGUID stores Guids as 16-byte
            // blobs, the form ToGuid reads back; with ForeignKeys off, references such as
            // TaxTypeID are not checked.
            return new SQLiteConnectionStringBuilder
            {
                DataSource = dataSource,
                FailIfMissing = true,
                BinaryGUID = true,
                ForeignKeys = false,
            };
        }
    }
}
