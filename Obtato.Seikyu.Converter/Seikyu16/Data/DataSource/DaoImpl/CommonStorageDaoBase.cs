/*
 * Abstract generic DAO that keeps models in Storage records under a single Guid key. GetQuery
 * loads the connection info, CudCommands, key, multi-entity flag and error setting into the
 * injected Provider and wraps it in a Query<T>. Create and Update first refresh the frecency score
 * of IFrecency models, then ask the subclass for a Storage and run the matching command on the
 * held Connection and Transaction. Provider and CudCommands are Unity [Dependency] properties, so
 * they are set only when the instance is built through the container.
 */
namespace Obtato.Seikyu.Converter.Seikyu16.Data.DataSource.DaoImpl
{
    using System;
    using System.Data.SqlServerCe;
    using System.Linq;
    using Unity;
    using Obtato.Seikyu.Converter.Seikyu16.Data.DataSource.Core;
    using Obtato.Seikyu.Converter.Seikyu16.Data.DataSource.DaoImpl.DbCommands;
    using Obtato.Seikyu.Converter.Seikyu16.Data.DataSource.DaoImpl.Linq;
    using Obtato.Seikyu.Converter.Seikyu16.Data.DataSource.DaoImpl.Models;
    using Obtato.Seikyu.Converter.Seikyu16.Model;
    using Obtato.Seikyu.Converter.Seikyu16.Model.Logic;

    /// <summary>
    ///  Storage 用のベースクラスです。
    /// </summary>
    /// <typeparam name="T">扱う型</typeparam>
    public abstract class CommonStorageDaoBase<T> : IDao<T>, IDao, IConnectionInfo
    {
        protected abstract Storage GetCreatingStorage(T model);
        protected abstract Storage GetUpdatingStorage(T model);
        /// <summary>
        /// When true, Create deletes the existing record for the key before inserting, so the new
        /// Storage replaces the old one. GetQuery also hands this flag to the provider.
        /// </summary>
        protected abstract bool IsMultiEntity { get; }

        [Dependency]
        public IStorageQueryProvider<T> Provider { get; set; }

        [Dependency]
        public IStorageCrudCommands CudCommands { get; set; }

        public bool SupressError { get; set; }

        /// <summary>
        /// Storage key for this DAO. GetQuery passes it to the provider as Provider.Key.
        /// </summary>
        private readonly Guid _id;

        public CommonStorageDaoBase(SqlCeConnection con, SqlCeTransaction tran, bool supressError, Guid id)
        {
            _id = id;
            Connection = con;
            Transaction = tran;
            SupressError = supressError;
        }

        public System.Linq.IQueryable<T> GetQuery()
        {
            // The provider is set up here on every call rather than in the constructor, because
            // Unity fills injected properties only after the constructor has run.
            Provider.ConnectionInfo = this;
            Provider.Commands = CudCommands;
            Provider.Key = _id;
            Provider.IsMutiEntity = IsMultiEntity;
            Provider.SupressError = SupressError;
            return new Query<T>(Provider);
        }

        public void Create(T model)
        {
            var fm = model as IFrecency;
            if (fm != null) {
                // The score is computed before the subclass builds the Storage, so the written
                // record carries the refreshed value.
                fm.FrecencyScore = FrecencyManager.GetFrecencyScore(fm);
            }
            var param = GetCreatingStorage(model);

            if (IsMultiEntity) {
                CudCommands.ExecuteDelete(param, Connection, Transaction);
            }

            CudCommands.ExecuteInsert(
                param,
                Connection,
                Transaction);
        }

        public void Update(T model)
        {
            var fm = model as IFrecency;
            if (fm != null) {
                fm.FrecencyScore = FrecencyManager.GetFrecencyScore(fm);
            }
            var param = GetUpdatingStorage(model);

            var affectedRows = CudCommands.ExecuteUpdate(
                param,
                Connection,
                Transaction);

            // ExecuteUpdate returns the affected row count. A count of 0 means no record matched
            // the storage key, and this throws rather than inserting one.
            if (affectedRows == 0) {
                throw new DataException("指定されたストレージキーのデータが見つかりませんでした。");
            }
        }

        public abstract void Delete(T model);

        public SqlCeConnection Connection { get; set; }

        public SqlCeTransaction Transaction { get; set; }
    }
}
