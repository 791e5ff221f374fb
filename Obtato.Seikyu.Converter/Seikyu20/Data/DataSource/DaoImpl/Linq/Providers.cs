/*
 * Query providers behind the DAO queries, each supplying QueryProviderBase with the data source
 * that replaces a query's root. LinqTableQueryProviderInterceptor<T> reads an info table through a
 * LINQ to SQL DataContext, whose provider then runs the whole rewritten query. The storage
 * providers read and deserialize whole rows into memory and leave the rest of the query to LINQ to
 * Objects. The interfaces expose settable properties so each provider can be configured before it
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Linq;
using System.Linq;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.Cache;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.Core;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.DaoImpl.DbCommands;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.DaoImpl.Models;

namespace Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.DaoImpl.Linq
{
    /// <summary>
    /// 情報テーブルを LINQ to SQL で読むクエリプロバイダ
    /// </summary>
    public interface ILinqTableQueryProviderInterceptor<T> : IQueryProvider
    {
        DataContext Context { get; set; }

        bool SupressError { get; set; }
    }

    /// <summary>
    /// 共通格納領域 (CommonStorage の 1 行) を読むクエリプロバイダ
    /// </summary>
    public interface IStorageQueryProvider<T> : IQueryProvider
    {
        IConnectionInfo ConnectionInfo { get; set; }

        IStorageCrudCommands Commands { get; set; }

        /// <summary>
        /// 読み込む行の ID
        /// </summary>
        Guid Key { get; set; }

        /// <summary>
        /// 行がモデルのリストを持つ場合 true、モデルひとつの場合 false
        /// </summary>
        bool IsMutiEntity { get; set; }

        bool SupressError { get; set; }
    }

    /// <summary>
    /// エンティティの格納テーブル (ID ごとにモデルひとつ) を読むクエリプロバイダ
    /// </summary>
    public interface IKeyValueQueryProvider<T> : IQueryProvider
    {
        IConnectionInfo ConnectionInfo { get; set; }

        IStorageCrudCommands Commands { get; set; }

        IKeyValueDataCache Cache { get; set; }

        bool SupressError { get; set; }
    }

    /// <summary>
    /// 情報テーブルを LINQ to SQL で読むクエリプロバイダ
    /// </summary>
    public class LinqTableQueryProviderInterceptor<T> : QueryProviderBase<T>, ILinqTableQueryProviderInterceptor<T>
        where T : class
    {
        public DataContext Context { get; set; }

        protected override IQueryable<T> GetSource()
        {
            // Context must be set before the first query runs; the table's own provider then
            // executes the rewritten expression.
            return Context.GetTable<T>();
        }
    }

    /// <summary>
    /// 格納テーブルを読むクエリプロバイダの基底クラス。接続が閉じていれば、読む間だけ開きます。
    /// </summary>
    public abstract class StorageQueryProviderBase<T> : QueryProviderBase<T>
    {
        public IConnectionInfo ConnectionInfo { get; set; }

        public IStorageCrudCommands Commands { get; set; }

        protected override IQueryable<T> GetSource()
        {
            var connection = ConnectionInfo.Connection;
            // A connection that is already open, for instance inside a transaction, is left open;
            // only a connection opened here is closed.
            var needClose = connection.State != ConnectionState.Open;
            if (needClose)
            {
                connection.Open();
            }
            try
            {
                // Read loads every row into a list first, so the returned queryable no longer
                // needs the connection once it is closed below.
                return Read().AsQueryable();
            }
            finally
            {
                if (needClose)
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// 開いた接続からモデルを読み込みます。
        /// </summary>
        protected abstract List<T> Read();
    }

    /// <summary>
    /// 共通格納領域 (CommonStorage の 1 行) を読むクエリプロバイダ
    /// </summary>
    public class StorageQueryProvider<T> : StorageQueryProviderBase<T>, IStorageQueryProvider<T>
    {
        public Guid Key { get; set; }

        public bool IsMutiEntity { get; set; }

        protected override List<T> Read()
        {
            // Reads the single row whose ID is Key.
            var storage = Commands.ExecuteSelect(Key, ConnectionInfo.Connection, ConnectionInfo.Transaction);
            // A missing row and a row with NULL Data both give an empty sequence.
            if (storage == null || storage.Data == null)
            {
                return new List<T>();
            }
            if (IsMutiEntity)
            {
                // When IsMutiEntity is true, the row's bytes hold a whole List<T>; a null result
                // also becomes an empty list.
                return Storage.ExtractFrom<List<T>>(storage.Data) ?? new List<T>();
            }
            var model = Storage.ExtractFrom<T>(storage.Data);
            return model == null ? new List<T>() : new List<T> { model };
        }
    }

    /// <summary>
    /// エンティティの格納テーブルを読むクエリプロバイダ。読み込んだモデルはキャッシュに入れます。
    /// </summary>
    public class KeyValueQueryProvider<T> : StorageQueryProviderBase<T>, IKeyValueQueryProvider<T>
    {
        public IKeyValueDataCache Cache { get; set; }

        /// <summary>
        /// Reads every row of the table; no condition is applied in SQL, so the query's filters run
        /// afterwards in memory.
        /// </summary>
        protected override List<T> Read()
        {
            var result = new List<T>();
            foreach (var storage in Commands.ExecuteSelectAll(ConnectionInfo.Connection, ConnectionInfo.Transaction))
            {
                object cached;
                // A model already cached for the row's ID is used as is, skipping deserialization;
                // if it is not a T, the cast throws and Execute wraps the exception as
                // DataAccessException.
                if (Cache != null && Cache.TryGetValue(storage.ID, out cached))
                {
                    result.Add((T)cached);
                    continue;
                }
                var model = Storage.ExtractFrom<T>(storage.Data);
                // Rows whose data yields no model are skipped rather than returned as null.
                if (model == null)
                {
                    continue;
                }
                if (Cache != null)
                {
                    // Set receives only the model, not storage.ID, so the key it files the model
                    // under comes from the cache itself.
                    Cache.Set(model);
                }
                result.Add(model);
            }
            return result;
        }
    }
}
