/*
 * Base DAO that keeps a model in a serialized storage row keyed by the Guid given to the
 * constructor; multi-entity subclasses keep a whole list there instead. GetQuery reconfigures the
 * injected IStorageQueryProvider on each call, handing it this object as connection info together
 * with the commands, the key and the flags. Create and Update first refresh the frecency score of
 * IFrecency models. They then ask the subclass for a Storage and run it through CudCommands with
 * the current Connection and Transaction. Because the class implements IConnectionInfo,
 * TransactionManagerBehavior can set Transaction before those commands run.
 */
using System.Linq;
using System.Data.SqlServerCe;
using System;
using Unity;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.Core;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.DaoImpl.DbCommands;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.DaoImpl.Linq;
using Obtato.Seikyu.Converter.Seikyu20.Model;
using Obtato.Seikyu.Converter.Seikyu20.Model.Logic;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.DaoImpl.Models;

namespace Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.DaoImpl
{
    /// <summary>
    /// ストレージにデータを格納するDao
    /// 
    /// entity にはシリアライズされるのでプロパティで数が
    /// 増えることは問題ないのです。
    /// ただ配列などで、フィールドを指定されてしまうとアウトです。
    /// 
    /// linq -> connectionInfo（sqlconnection も sqlTransaction も
    ///         持っているクラス） -> command
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class CommonStorageDaoBase<T> : IDao<T>, IConnectionInfo
    {
        /// <summary>
        /// キー
        /// </summary>
        private readonly Guid _id;

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="con">接続情報。</param>
        /// <param name="tran">トランザクション情報。</param>
        /// <param name="supressError">エラー時に警告出すのか。</param>
        /// <param name="id">Serializable クラスのキーの指定。</param>
        public CommonStorageDaoBase(SqlCeConnection con, SqlCeTransaction tran, bool supressError, Guid id)
        {
            // The key reaches queries through Provider.Key; subclasses get the same Guid and keep
            // their own copy for building Storage rows.
            _id = id;

            Connection = con;
            Transaction = tran;
            SupressError = supressError;
        }

        /// <summary>
        /// Queryのインスタンスを返す。
        /// </summary>
        /// <returns>クエリー。</returns>
        public IQueryable<T> GetQuery()
        {
            // The provider's properties are overwritten on every call, and a Query<T> built
            // earlier on the same provider sees the settings of the latest call.
            Provider.ConnectionInfo = this;
            Provider.Commands = CudCommands;
            Provider.Key = _id;
            Provider.IsMutiEntity = IsMultiEntity;
            Provider.SupressError = SupressError;

            return new Query<T>(Provider);
        }

        #region --- IDao メソッド ---

        /// <summary>
        /// 新規登録。
        /// </summary>
        /// <param name="model">モデル。</param>
        public void Create(T model)
        {
            // 頻度スコアの計算
            var instance = model as IFrecency;
            if (instance != null)
            {
                // The score is written onto the caller's model before the Storage is built, so the
                // stored data and the caller's object carry the same value.
                instance.FrecencyScore = FrecencyManager.GetFrecencyScore(instance);
            }

            var storage = GetCreatingStorage(model);
            // For multi-entity storage the Storage from GetCreatingStorage already holds the whole
            // list, so the entity's existing rows are deleted and the full list is inserted back.
            if (IsMultiEntity)
            {
                // 複数行のデータを登録する場合、同一エンティティのデータはすべて削除しておく
                CudCommands.ExecuteDelete(storage, Connection, Transaction);
            }

            // 共通格納部分を登録するためのストレージ行を作成
            CudCommands.ExecuteInsert(storage, Connection, Transaction);
        }

        /// <summary>
        /// 更新。
        /// </summary>
        /// <param name="model">モデル。</param>
        public void Update(T model)
        {
            // 頻度スコアの計算
            var instance = model as IFrecency;
            if (instance != null)
            {
                instance.FrecencyScore = FrecencyManager.GetFrecencyScore(instance);
            }

            // ExecuteUpdate returns the affected row count; zero means no row with this storage
            // key exists.
            var affectedLine = CudCommands.ExecuteUpdate(GetUpdatingStorage(model), Connection, Transaction);

            if (affectedLine == 0)
            {
                // The exception is thrown out of Update; when the DAO is intercepted it ends up in
                // the call result, where the transaction behavior sees it and rolls back.
                throw new DataException("指定されたストレージキーのデータが見つかりませんでした。");
            }
        }

        /// <summary>
        /// 削除
        /// </summary>
        /// <param name="model">モデル。</param>
        public abstract void Delete(T model);

        #endregion

        #region --- 抽象メソッド ---

        /// <summary>
        /// 新規登録用のStorageを取得します。
        /// Create時に使用。
        /// </summary>
        /// <param name="model">対象モデル。</param>
        /// <returns>登録に必要な情報を含んだStorage。</returns>
        protected abstract Storage GetCreatingStorage(T model);

        /// <summary>
        /// 更新用のStorageを取得します。
        /// Update時に使用。
        /// </summary>
        /// <param name="model">対象モデル。</param>
        /// <returns>更新に必要な情報を含んだStorage。</returns>
        protected abstract Storage GetUpdatingStorage(T model);

        /// <summary>
        /// 複数行格納対象フラグ。
        /// </summary>
        protected abstract bool IsMultiEntity { get; }

        #endregion

        #region --- プロパティ ---

        /// <summary>
        /// Provider and CudCommands are property-injected by Unity after construction, so they are
        /// not yet set inside the constructor.
        /// </summary>
        [Dependency]
        public IStorageQueryProvider<T> Provider { get; set; }

        [Dependency]
        public IStorageCrudCommands CudCommands { get; set; }

        /// <summary>
        /// エラー発生時にメッセージ表示を行うかどうか制御。
        /// </summary>
        public bool SupressError { get; set; }

        /// <summary>
        /// コネクション情報。
        /// </summary>
        public SqlCeConnection Connection { get; set; }

        /// <summary>
        /// トランザクション情報。
        /// </summary>
        public SqlCeTransaction Transaction { get; set; }
        #endregion
    }
}
