using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using Unity;
using Obtato.Seikyu.BizLogic.Data.DataSource.Cache;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Model.Logic;

namespace Obtato.Seikyu.BizLogic.Data.DataSource.DaoImpl
{
    /// <summary>
    /// エンティティをシリアライズして保存領域に入れ、一覧用の情報を …Info テーブルにも書く DAO
    /// </summary>
    /// <typeparam name="T">エンティティの型</typeparam>
    /// <typeparam name="TInfo">一覧用の情報の型</typeparam>
    public abstract class EntityStorageDaoBase<T, TInfo> : DaoBase<T>
    {
        private readonly string _storageTable;
        private readonly string _infoTable;

        protected EntityStorageDaoBase(SQLiteConnection con, SQLiteTransaction tran, bool supressError, string storageTable, string infoTable)
            : base(con, tran, supressError)
        {
            _storageTable = storageTable;
            _infoTable = infoTable;
        }

        /// <summary>
        /// データキャッシュ
        /// </summary>
        [Dependency]
        public virtual IKeyValueDataCache Cache { get; set; }

        /// <summary>エンティティの ID</summary>
        protected abstract Guid GetId(T model);

        /// <summary>エンティティから一覧用の情報を作ります。</summary>
        protected abstract TInfo CreateInfo(T model);

        public override void Create(T model)
        {
            // 頻度スコアの計算
            var instance = model as IFrecency;
            if (instance != null)
            {
                instance.FrecencyScore = FrecencyManager.GetFrecencyScore(instance);
            }

            StorageCommands.Insert(_storageTable, GetId(model), Storage.Serialize(model), Connection, Transaction);
            TableRowMapper.Insert(_infoTable, CreateInfo(model), Connection, Transaction);
        }

        public override void Update(T model)
        {
            var instance = model as IFrecency;
            if (instance != null)
            {
                instance.FrecencyScore = FrecencyManager.GetFrecencyScore(instance);
            }

            Cache.Remove(model);
            StorageCommands.Update(_storageTable, GetId(model), Storage.Serialize(model), Connection, Transaction);
            TableRowMapper.Update(_infoTable, CreateInfo(model), Connection, Transaction);
        }

        public override void Delete(T model)
        {
            Cache.Remove(model);
            StorageCommands.Delete(_storageTable, GetId(model), Connection, Transaction);
            TableRowMapper.Delete(_infoTable, GetId(model), Connection, Transaction);
        }

        protected override IEnumerable<T> LoadAll()
        {
            return StorageCommands.Select(_storageTable, null, Connection, Transaction).Select(x => Extract(x.Key, x.Value)).ToList();
        }

        protected override IEnumerable<T> LoadById(Guid id)
        {
            object cached;
            if (Cache.TryGetValue(id, out cached))
            {
                return new[] { (T)cached };
            }
            return StorageCommands.Select(_storageTable, id, Connection, Transaction).Select(x => Extract(x.Key, x.Value)).ToList();
        }

        private T Extract(Guid id, byte[] data)
        {
            var model = Storage.ExtractFrom<T>(data);
            Cache.Set(model);
            return model;
        }
    }
}
