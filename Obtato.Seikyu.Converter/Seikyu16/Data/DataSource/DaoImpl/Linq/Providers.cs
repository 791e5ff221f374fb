/*
 * Query providers that load every row of their source into memory for LINQ. The sources are a LINQ
 * to SQL table, entity storage tables with one model per row, and one fixed common storage row
 * that holds either a single model or a list. Every property is set from outside and must be set
 * before a query runs. Storage reads go through ProviderConnection, which opens the connection for
 * the read only when it is not already open.
 */
namespace Obtato.Seikyu.Converter.Seikyu16.Data.DataSource.DaoImpl.Linq
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Linq;
    using System.Linq;
    using Obtato.Seikyu.Converter.Seikyu16.Data.DataSource.Cache;
    using Obtato.Seikyu.Converter.Seikyu16.Data.DataSource.DaoImpl.DbCommands;
    using Obtato.Seikyu.Converter.Seikyu16.Data.DataSource.DaoImpl.Models;

    /// <summary>
    /// 基幹情報テーブルを LINQ to SQL で読むクエリプロバイダです。
    /// </summary>
    public interface ILinqTableQueryProviderInterceptor<T> : IQueryProvider
    {
        DataContext Context { get; set; }

        bool SupressError { get; set; }
    }

    public class LinqTableQueryProviderInterceptor<T> : QueryProviderBase<T>, ILinqTableQueryProviderInterceptor<T> where T : class
    {
        /// <summary>
        /// Used as it is given; whether it tracks objects or runs inside a transaction depends on
        /// how the caller created it.
        /// </summary>
        public DataContext Context { get; set; }

        protected override IEnumerable<T> Load()
        {
            // Materializes every row of the table for T in one query on each load.
            return Context.GetTable<T>().ToList();
        }
    }

    /// <summary>
    /// エンティティごとのストレージ(1 行に 1 件)を読むクエリプロバイダです。
    /// </summary>
    public interface IKeyValueQueryProvider<T> : IQueryProvider
    {
        IConnectionInfo ConnectionInfo { get; set; }

        IStorageCrudCommands Commands { get; set; }

        IKeyValueDataCache Cache { get; set; }

        bool SupressError { get; set; }
    }

    public class KeyValueQueryProvider<T> : QueryProviderBase<T>, IKeyValueQueryProvider<T>
    {
        public IConnectionInfo ConnectionInfo { get; set; }

        public IStorageCrudCommands Commands { get; set; }

        public IKeyValueDataCache Cache { get; set; }

        protected override IEnumerable<T> Load()
        {
            // Every row of the table is read, data included, even when all its models are already
            // cached.
            var storages = ProviderConnection.Read(ConnectionInfo, (con, tran) => Commands.ExecuteSelect(con, tran));
            var list = new List<T>();
            foreach (var storage in storages)
            {
                // Cached models are handed out as they are; others are read from the stored data
                // and put in the cache.
                object cached;
                // Cache may be null, and then every row is deserialized on each load.
                if (Cache != null && Cache.TryGetValue(storage.ID, out cached))
                {
                    // The cast throws InvalidCastException if the cache holds a model of another
                    // type under this ID.
                    list.Add((T)cached);
                    continue;
                }
                var model = Storage.ExtractFrom<T>(storage.Data);
                if (Cache != null)
                {
                    // Set receives only the model while lookups use the row ID, so the cache has
                    // to take the key from the model itself.
                    Cache.Set(model);
                }
                list.Add(model);
            }
            return list;
        }
    }

    /// <summary>
    /// 共通格納庫の固定 ID の行を読むクエリプロバイダです。
    /// IsMutiEntity のとき行のデータはモデルのリスト、そうでないときはモデル 1 件です。
    /// </summary>
    public interface IStorageQueryProvider<T> : IQueryProvider
    {
        IConnectionInfo ConnectionInfo { get; set; }

        IStorageCrudCommands Commands { get; set; }

        Guid Key { get; set; }

        bool IsMutiEntity { get; set; }

        bool SupressError { get; set; }
    }

    public class StorageQueryProvider<T> : QueryProviderBase<T>, IStorageQueryProvider<T>
    {
        public IConnectionInfo ConnectionInfo { get; set; }

        public IStorageCrudCommands Commands { get; set; }

        public Guid Key { get; set; }

        public bool IsMutiEntity { get; set; }

        protected override IEnumerable<T> Load()
        {
            var storage = ProviderConnection.Read(ConnectionInfo, (con, tran) => Commands.ExecuteSelect(Key, con, tran));
            // A missing row and a row with NULL data both give an empty result.
            if (storage == null || storage.Data == null)
            {
                return new List<T>();
            }
            if (IsMutiEntity)
            {
                // A list that deserializes to null also gives an empty result rather than null.
                // Example: a row holding [A, B] yields A and then B.
                return Storage.ExtractFrom<List<T>>(storage.Data) ?? new List<T>();
            }
            // Single mode wraps whatever ExtractFrom returns, null included, as the one element.
            return new List<T> { Storage.ExtractFrom<T>(storage.Data) };
        }
    }

    /// <summary>
    /// 読み込みの間だけ接続を開きます(開いていた接続はそのままにします)。
    /// </summary>
    internal static class ProviderConnection
    {
        public static TResult Read<TResult>(IConnectionInfo info, Func<System.Data.SqlServerCe.SqlCeConnection, System.Data.SqlServerCe.SqlCeTransaction, TResult> read)
        {
            var opened = false;
            // Example: a closed connection is opened, read from and closed again; an already open
            // connection, such as one carrying a transaction, is left open.
            if (info.Connection.State != ConnectionState.Open)
            {
                info.Connection.Open();
                opened = true;
            }
            try
            {
                return read(info.Connection, info.Transaction);
            }
            finally
            {
                // Closing happens in finally, so a failing read still closes a connection opened
                // here, and the exception itself propagates to the caller.
                if (opened)
                {
                    info.Connection.Close();
                }
            }
        }
    }
}
