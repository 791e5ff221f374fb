/*
 * Stores settings, statistics and small lists in the CommonStorage table, one row per fixed
 * storage ID, with the row's data holding the serialized model. CommonStorageDaoBase keeps the ID
 * and reads the row. The single-model base writes one model into the row. The list base loads the
 * whole list, changes it in memory and writes all of it back, matching items through IsSameEntity.
 * Models that are IFrecency get their FrecencyScore recomputed before each create or update, and
 * the concrete classes only choose the storage ID and, for lists, which fields make two items the
 * same.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Model.Logic;

namespace Obtato.Seikyu.BizLogic.Data.DataSource.DaoImpl
{
    /// <summary>
    /// 共通格納領域 (CommonStorage) の決まった ID の行に保存する DAO
    /// </summary>
    public abstract class CommonStorageDaoBase<T> : DaoBase<T>
    {
        protected const string Table = "CommonStorage";

        /// <summary>
        /// Key of the one row this DAO reads and writes.
        /// </summary>
        protected readonly Guid StorageId;

        protected CommonStorageDaoBase(SQLiteConnection con, SQLiteTransaction tran, bool supressError, Guid id)
            : base(con, tran, supressError)
        {
            StorageId = id;
        }

        /// <summary>
        /// 頻度スコアを計算します。
        /// </summary>
        protected static void SetFrecencyScore(T model)
        {
            // Models that are not IFrecency are stored unchanged.
            var instance = model as IFrecency;
            if (instance != null)
            {
                instance.FrecencyScore = FrecencyManager.GetFrecencyScore(instance);
            }
        }

        /// <summary>
        /// 行の Data を読みます。行がなければ null。
        /// </summary>
        protected byte[] ReadData()
        {
            // Only the first matching row's value is used; with no row, the result is null.
            return StorageCommands.Select(Table, StorageId, Connection, Transaction).Select(x => x.Value).FirstOrDefault();
        }
    }

    /// <summary>
    /// ひとつのモデルを保存する DAO (設定、統計など)
    /// </summary>
    public abstract class CommonStorageDaoSingleBase<T> : CommonStorageDaoBase<T>
    {
        protected CommonStorageDaoSingleBase(SQLiteConnection con, SQLiteTransaction tran, bool supressError, Guid id)
            : base(con, tran, supressError, id) { }

        public override void Create(T model)
        {
            SetFrecencyScore(model);
            // Create inserts the row directly, and Update below requires the row to exist, so a
            // single model must be created before it is updated.
            StorageCommands.Insert(Table, StorageId, Storage.Serialize(model), Connection, Transaction);
        }

        public override void Update(T model)
        {
            SetFrecencyScore(model);
            var affectedLine = StorageCommands.Update(Table, StorageId, Storage.Serialize(model), Connection, Transaction);
            // Zero affected rows means no row has this ID yet, so the update is reported as an
            // error rather than doing nothing.
            if (affectedLine == 0)
            {
                throw new DataException("指定されたストレージキーのデータが見つかりませんでした。");
            }
        }

        public override void Delete(T model)
        {
            StorageCommands.Delete(Table, StorageId, Connection, Transaction);
        }

        protected override IEnumerable<T> LoadAll()
        {
            var data = ReadData();
            // No row gives an empty sequence; otherwise the sequence holds exactly one model.
            return data == null ? new T[0] : new[] { Storage.ExtractFrom<T>(data) };
        }
    }

    /// <summary>
    /// モデルの一覧をひとつの行に保存する DAO (お気に入り、入力候補など)
    /// </summary>
    public abstract class CommonStorageDaoListBase<T> : CommonStorageDaoBase<T>
    {
        protected CommonStorageDaoListBase(SQLiteConnection con, SQLiteTransaction tran, bool supressError, Guid id)
            : base(con, tran, supressError, id) { }

        /// <summary>同じものを指す場合 true</summary>
        protected abstract bool IsSameEntity(T x, T y);

        public override void Create(T model)
        {
            SetFrecencyScore(model);
            // Each change reads the stored list, edits it and writes the whole list back, so the
            // row always holds the complete list.
            var data = LoadList();
            // Create appends without checking IsSameEntity, so an item equal to an existing one is
            // stored as a second entry.
            data.Add(model);
            Write(data);
        }

        public override void Update(T model)
        {
            SetFrecencyScore(model);
            var data = LoadList();
            // Only the first matching item is replaced; if none matches, the list is written back
            // unchanged and the model is not added.
            var index = data.FindIndex(item => IsSameEntity(item, model));
            if (index != -1)
            {
                data[index] = model;
            }
            Write(data);
        }

        public override void Delete(T model)
        {
            var data = LoadList();
            // Only the first match is removed; a list holding two inputs with the same Text loses
            // just the earlier one.
            var index = data.FindIndex(item => IsSameEntity(item, model));
            if (index != -1)
            {
                data.RemoveAt(index);
            }
            Write(data);
        }

        protected override IEnumerable<T> LoadAll()
        {
            return LoadList();
        }

        private List<T> LoadList()
        {
            var data = ReadData();
            // No row, or stored data that extracts to null, both give an empty list, so callers
            // can always Add and FindIndex.
            return data == null ? new List<T>() : (Storage.ExtractFrom<List<T>>(data) ?? new List<T>());
        }

        /// <summary>
        /// 一覧を行に書きます (行がなければ作ります)。
        /// </summary>
        private void Write(List<T> data)
        {
            var bytes = Storage.Serialize(data);
            // Tries an update first; when no row is affected, the row does not exist yet and is
            // inserted, so the first Create, Update or Delete creates the row.
            if (StorageCommands.Update(Table, StorageId, bytes, Connection, Transaction) == 0)
            {
                StorageCommands.Insert(Table, StorageId, bytes, Connection, Transaction);
            }
        }
    }

    /// <summary>
    /// 入力候補の DAO。同じ文字列のものを同じ候補とします。
    /// </summary>
    public abstract class CommonStorageDaoGeneralInputBase : CommonStorageDaoListBase<GeneralInput>
    {
        protected CommonStorageDaoGeneralInputBase(SQLiteConnection con, SQLiteTransaction tran, bool supressError, Guid id)
            : base(con, tran, supressError, id) { }

        protected override bool IsSameEntity(GeneralInput x, GeneralInput y)
        {
            // Two input entries are the same when their Text is equal, whatever else differs.
            return x.Text == y.Text;
        }
    }

    /// <summary>
    /// Keeps the single Setting model in the row for StorageID.Setting.
    /// </summary>
    public class SettingDao : CommonStorageDaoSingleBase<Setting>, ISettingDao
    {
        public SettingDao(SQLiteConnection con, SQLiteTransaction tran, bool supressError)
            : base(con, tran, supressError, StorageID.Setting) { }
    }

    public class StaticsDao : CommonStorageDaoSingleBase<Statics>, IStaticsDao
    {
        public StaticsDao(SQLiteConnection con, SQLiteTransaction tran, bool supressError)
            : base(con, tran, supressError, StorageID.Statics) { }
    }

    public class CourierFormSettingDao : CommonStorageDaoSingleBase<CourierFormSetting>, ICourierFormSettingDao
    {
        public CourierFormSettingDao(SQLiteConnection con, SQLiteTransaction tran, bool supressError)
            : base(con, tran, supressError, StorageID.CourierFormSetting) { }
    }

    public class FavoriteDao : CommonStorageDaoListBase<Favorite>, IFavoriteDao
    {
        public FavoriteDao(SQLiteConnection con, SQLiteTransaction tran, bool supressError)
            : base(con, tran, supressError, StorageID.Favorite) { }

        /// <summary>
        /// Favorites are matched by ID.
        /// </summary>
        protected override bool IsSameEntity(Favorite x, Favorite y)
        {
            return x.ID == y.ID;
        }
    }

    public class RecentlyCreatedFormDao : CommonStorageDaoListBase<RecentlyCreatedForm>, IRecentlyCreatedFormDao
    {
        public RecentlyCreatedFormDao(SQLiteConnection con, SQLiteTransaction tran, bool supressError)
            : base(con, tran, supressError, StorageID.RecentlyCreatedForm) { }

        protected override bool IsSameEntity(RecentlyCreatedForm x, RecentlyCreatedForm y)
        {
            // Recently created forms are matched by FormID.
            return x.FormID == y.FormID;
        }
    }

    public class SalesPersonSealDao : CommonStorageDaoListBase<SalesPersonSealWithFrecency>, ISalesPersonSealDao
    {
        public SalesPersonSealDao(SQLiteConnection con, SQLiteTransaction tran, bool supressError)
            : base(con, tran, supressError, StorageID.SalesPersonSeal) { }

        protected override bool IsSameEntity(SalesPersonSealWithFrecency x, SalesPersonSealWithFrecency y)
        {
            // A seal matches only when its image flag, image ID and seal text all agree.
            return x.IsImage == y.IsImage && x.ImageID == y.ImageID && x.SealString == y.SealString;
        }
    }

    /// <summary>
    /// This and the input DAOs below differ only in their storage ID, and all of them match entries
    /// by Text.
    /// </summary>
    public class SalesPersonDao : CommonStorageDaoGeneralInputBase, ISalesPersonDao
    {
        public SalesPersonDao(SQLiteConnection con, SQLiteTransaction tran, bool supressError)
            : base(con, tran, supressError, StorageID.SalesPerson) { }
    }

    public class AbstractDao : CommonStorageDaoGeneralInputBase, IAbstractDao
    {
        public AbstractDao(SQLiteConnection con, SQLiteTransaction tran, bool supressError)
            : base(con, tran, supressError, StorageID.Abstract) { }
    }

    public class QuoteSubjectDao : CommonStorageDaoGeneralInputBase, IQuoteSubjectDao
    {
        public QuoteSubjectDao(SQLiteConnection con, SQLiteTransaction tran, bool supressError)
            : base(con, tran, supressError, StorageID.QuoteSubject) { }
    }

    public class QuoteDeliveryDueDateDao : CommonStorageDaoGeneralInputBase, IQuoteDeliveryDueDateDao
    {
        public QuoteDeliveryDueDateDao(SQLiteConnection con, SQLiteTransaction tran, bool supressError)
            : base(con, tran, supressError, StorageID.QuoteDeliveryDueDate) { }
    }

    public class QuoteDealProcessDao : CommonStorageDaoGeneralInputBase, IQuoteDealProcessDao
    {
        public QuoteDealProcessDao(SQLiteConnection con, SQLiteTransaction tran, bool supressError)
            : base(con, tran, supressError, StorageID.QuoteDealProcesse) { }
    }

    public class QuoteDeliveryPlaceDao : CommonStorageDaoGeneralInputBase, IQuoteDeliveryPlaceDao
    {
        public QuoteDeliveryPlaceDao(SQLiteConnection con, SQLiteTransaction tran, bool supressError)
            : base(con, tran, supressError, StorageID.QuoteDeliveryPlace) { }
    }

    public class QuoteExpirationDateDao : CommonStorageDaoGeneralInputBase, IQuoteExpirationDateDao
    {
        public QuoteExpirationDateDao(SQLiteConnection con, SQLiteTransaction tran, bool supressError)
            : base(con, tran, supressError, StorageID.QuoteExpirationDate) { }
    }
}
