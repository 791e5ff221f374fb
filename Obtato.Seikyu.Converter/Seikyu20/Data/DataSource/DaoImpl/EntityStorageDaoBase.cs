/*
 * Base DAO for entities kept in two places: a serialized Storage row written through CudCommands,
 * and an info table written by subclass hooks. Reads go through an injected key-value query
 * provider, which GetQuery also hands the cache. Each write uses the same Connection and
 * Transaction for both places, so under TransactionManagerBehavior both writes commit or roll back
 * together. Update and Delete evict the model from the cache before writing, and Create does not
 * touch the cache.
 */
using System.Linq;
using System.Data.SqlServerCe;
using Unity;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.Cache;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.Core;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.DaoImpl.DbCommands;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.DaoImpl.Linq;
using Obtato.Seikyu.Converter.Seikyu20.Model;
using Obtato.Seikyu.Converter.Seikyu20.Model.Logic;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.DaoImpl.Models;

namespace Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.DaoImpl
{
    /// <summary>
    /// Entity の情報をストレージにも反映させるDao
    /// 
    /// entity にはシリアライズされるのでプロパティで数が
    /// 増えることは問題ないのです。
    /// ただ配列などで、フィールドを指定されてしまうとアウトです。
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class EntityStorageDaoBase<T> : IDao<T>, IConnectionInfo
    {
        /// <summary>
        /// ストレージ操作コマンド。
        /// </summary>
        public abstract IStorageCrudCommands CudCommands { get; set; }

        /// <summary>
        /// データキャッシュ
        /// </summary>
        public abstract IKeyValueDataCache Cache { get; set; }

        /// <summary>
        /// コネクション情報。
        /// </summary>
        public SqlCeConnection Connection { get; set; }

        /// <summary>
        /// トランザクション情報。
        /// </summary>
        public SqlCeTransaction Transaction { get; set; }

        /// <summary>
        /// クエリプロバイダ。
        /// </summary>
        [Dependency]
        public IKeyValueQueryProvider<T> Provider { get; set; }

        /// <summary>
        /// データアクセス例外に対して表示を抑制する場合は true.
        /// </summary>
        public bool SupressError { get; set; }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="con">パラメータ。</param>
        /// <param name="tran">パラメータ。</param>
        /// <param name="supressError">エラーの抑制。</param>
        public EntityStorageDaoBase(SqlCeConnection con, SqlCeTransaction tran, bool supressError)
        {
            // A transaction passed in here counts as an outer one: TransactionManagerBehavior then
            // starts no transaction of its own and commits nothing.
            Connection = con;
            Transaction = tran;
            SupressError = supressError;
        }


        /// <summary>
        /// クエリオブジェクトを取得するメソッドファクトリ
        /// </summary>
        /// <returns>LINQクエリオブジェクト</returns>
        public IQueryable<T> GetQuery()
        {
            // CudCommands and Cache are abstract, so subclasses supply them; GetQuery hands those
            // same instances to the provider on each call.
            Provider.ConnectionInfo = this;
            Provider.Commands = CudCommands;
            Provider.Cache = Cache;
            Provider.SupressError = SupressError;

            return new Query<T>(Provider);
        }

        #region --- CUD ---

        /// <summary>
        /// エンティティ登録メソッド
        /// </summary>
        /// <param name="model">対象エンティティ</param>
        public void Create(T model)
        {
            // 頻度スコアの計算
            var instance = model as IFrecency;
            if (instance != null)
            {
                instance.FrecencyScore = FrecencyManager.GetFrecencyScore(instance);
            }

            // ストレージにも登録
            CudCommands.ExecuteInsert(CreateStorage(model), Connection, Transaction);
            // The info table is written after the storage row; if this step fails, the storage
            // insert is undone only when a surrounding transaction rolls back.
            ExecuteInsertInfoTable(Connection, Transaction, model);
        }

        /// <summary>
        /// Storage を生成する抽象メソッド。
        /// </summary>
        /// <param name="model">対象モデル</param>
        /// <returns>Storage</returns>
        protected abstract Storage CreateStorage(T model);

        /// <summary>
        /// エンティティ更新メソッド
        /// </summary>
        /// <param name="model">対象エンティティ</param>
        public void Update(T model)
        {
            // 頻度スコアの計算
            var instance = model as IFrecency;
            if (instance != null)
            {
                instance.FrecencyScore = FrecencyManager.GetFrecencyScore(instance);
            }

            // The model is evicted before the database write, so a failed update also leaves it
            // out of the cache.
            Cache.Remove(model);
            CudCommands.ExecuteUpdate(CreateStorage(model), Connection, Transaction);
            // ストレージにも更新
            ExecuteUpdateInfoTable(Connection, Transaction, model);
        }

        /// <summary>
        /// エンティティ削除メソッド
        /// </summary>
        /// <param name="model">対象エンティティ</param>
        public void Delete(T model)
        {
            // Delete uses the same order as Update: evict from the cache, then the storage row,
            // then the info table.
            Cache.Remove(model);

            // ストレージから削除
            CudCommands.ExecuteDelete(CreateStorage(model), Connection, Transaction);
            ExecuteDeleteInfoTable(Connection, Transaction, model);
        }

        /// <summary>
        /// InfoTable に新規登録を行う抽象メソッド。
        /// </summary>
        protected abstract void ExecuteInsertInfoTable(SqlCeConnection con, SqlCeTransaction tran, T model);

        /// <summary>
        /// InfoTable を更新を行う抽象メソッド。
        /// </summary>
        protected abstract void ExecuteUpdateInfoTable(SqlCeConnection con, SqlCeTransaction tran, T model);

        /// <summary>
        /// InfoTable から削除を行う抽象メソッド。
        /// </summary>
        protected abstract void ExecuteDeleteInfoTable(SqlCeConnection con, SqlCeTransaction tran, T model);

        #endregion
    }
}
