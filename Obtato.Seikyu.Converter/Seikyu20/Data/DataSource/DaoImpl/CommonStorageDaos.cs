/*
 * Provides DAOs that keep models in a common storage area, where each DAO builds its Storage
 * records under one fixed StorageID Guid. The single-model base writes the model directly under
 * its id. The list base stores all entries as one List<T> under its id; on every create, update
 * and delete it reads that list back through GetQuery and writes the whole list again. The
 * concrete DAOs only choose the StorageID and, for lists, the rule that decides when two entries
 * are the same.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Linq;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.DaoImpl.Models;
using Obtato.Seikyu.Converter.Seikyu20.Model;

namespace Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.DaoImpl
{
    /// <summary>
    /// 共通格納領域にモデルをひとつ格納する DAO
    /// </summary>
    public abstract class CommonStorageDaoSingleBase<T> : CommonStorageDaoBase<T>
    {
        /// <summary>
        /// The same id is also passed to the base constructor; this copy is the one the storage
        /// records are built under.
        /// </summary>
        private readonly Guid _id;

        protected CommonStorageDaoSingleBase(SqlCeConnection con, SqlCeTransaction tran, bool supressError, Guid id)
            : base(con, tran, supressError, id)
        {
            _id = id;
        }

        /// <summary>
        /// Create and update build the same record from the id and the model, so the two produce
        /// identical records.
        /// </summary>
        protected override Storage GetCreatingStorage(T model)
        {
            return Storage.CreateStorage(_id, model);
        }

        protected override Storage GetUpdatingStorage(T model)
        {
            return Storage.CreateStorage(_id, model);
        }

        public override void Delete(T model)
        {
            // Delete also builds the record from the model and removes it with ExecuteDelete
            // inside this DAO's transaction.
            CudCommands.ExecuteDelete(Storage.CreateStorage(_id, model), Connection, Transaction);
        }

        protected override bool IsMultiEntity
        {
            get { return false; }
        }
    }

    /// <summary>
    /// 共通格納領域にモデルのリストを格納する DAO
    /// </summary>
    public abstract class CommonStorageDaoListBase<T> : CommonStorageDaoBase<T>
    {
        private readonly Guid _id;

        protected CommonStorageDaoListBase(SqlCeConnection con, SqlCeTransaction tran, bool supressError, Guid id)
            : base(con, tran, supressError, id)
        {
            _id = id;
        }

        /// <summary>
        /// 同じデータを表す場合 true
        /// </summary>
        protected abstract bool IsSameEntity(T x, T y);

        protected override Storage GetCreatingStorage(T model)
        {
            // 格納済みのリストの末尾に追加する
            var data = GetQuery().ToList();
            // There is no duplicate check, so creating an entry already in the list adds a second
            // copy. For example, with [A, B] stored, creating C writes [A, B, C] as one list.
            data.Add(model);
            return Storage.CreateStorage<List<T>>(_id, data);
        }

        protected override Storage GetUpdatingStorage(T model)
        {
            // 同じデータを差し替える (なければそのまま)
            var data = GetQuery().ToList();
            // FindIndex returns only the first match, so when duplicates exist only the first is
            // replaced; when nothing matches, the list is written back unchanged and the model is
            // not added.
            var index = data.FindIndex(item => IsSameEntity(item, model));
            if (index != -1)
            {
                data[index] = model;
            }
            return Storage.CreateStorage<List<T>>(_id, data);
        }

        public override void Delete(T model)
        {
            // 対象を除いたリストで格納領域を更新する
            var data = GetQuery().ToList();
            var index = data.FindIndex(item => IsSameEntity(item, model));
            if (index != -1)
            {
                // Only the first matching entry is removed. For example, with [A, B] stored,
                // deleting B leaves [A].
                data.RemoveAt(index);
            }
            // The shortened list is written with ExecuteUpdate, not ExecuteDelete, so the storage
            // record stays even when the list becomes empty.
            CudCommands.ExecuteUpdate(Storage.CreateStorage<List<T>>(_id, data), Connection, Transaction);
        }

        protected override bool IsMultiEntity
        {
            get { return true; }
        }
    }

    /// <summary>
    /// SettingDao, StaticsDao and CourierFormSettingDao each store one model under their own
    /// StorageID.
    /// </summary>
    public class SettingDao : CommonStorageDaoSingleBase<Setting>, ISettingDao
    {
        public SettingDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError)
            : base(con, tran, supressError, StorageID.Setting) { }
    }

    public class StaticsDao : CommonStorageDaoSingleBase<Statics>, IStaticsDao
    {
        public StaticsDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError)
            : base(con, tran, supressError, StorageID.Statics) { }
    }

    public class CourierFormSettingDao : CommonStorageDaoSingleBase<CourierFormSetting>, ICourierFormSettingDao
    {
        public CourierFormSettingDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError)
            : base(con, tran, supressError, StorageID.CourierFormSetting) { }
    }

    public class FavoriteDao : CommonStorageDaoListBase<Favorite>, IFavoriteDao
    {
        public FavoriteDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError)
            : base(con, tran, supressError, StorageID.Favorite) { }

        protected override bool IsSameEntity(Favorite x, Favorite y)
        {
            // Favorites match on ID alone, so changes to other fields do not stop an update or
            // delete from finding the entry.
            return x.ID == y.ID;
        }
    }

    public class RecentlyCreatedFormDao : CommonStorageDaoListBase<RecentlyCreatedForm>, IRecentlyCreatedFormDao
    {
        public RecentlyCreatedFormDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError)
            : base(con, tran, supressError, StorageID.RecentlyCreatedForm) { }

        protected override bool IsSameEntity(RecentlyCreatedForm x, RecentlyCreatedForm y)
        {
            // Entries match on FormID, so only the first entry for a given form is replaced or
            // removed.
            return x.FormID == y.FormID;
        }
    }

    public class SalesPersonSealDao : CommonStorageDaoListBase<SalesPersonSealWithFrecency>, ISalesPersonSealDao
    {
        public SalesPersonSealDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError)
            : base(con, tran, supressError, StorageID.SalesPersonSeal) { }

        protected override bool IsSameEntity(SalesPersonSealWithFrecency x, SalesPersonSealWithFrecency y)
        {
            // A seal matches only when IsImage, ImageID and SealString are all equal, so changing
            // any of them makes an update miss and leaves the stored list unchanged.
            return x.IsImage == y.IsImage && x.ImageID == y.ImageID && x.SealString == y.SealString;
        }
    }

    /// <summary>
    /// These DAOs add nothing but their StorageID; all of their storage behavior comes from
    /// CommonStorageDaoGeneralInputBase.
    /// </summary>
    public class SalesPersonDao : CommonStorageDaoGeneralInputBase, ISalesPersonDao
    {
        public SalesPersonDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError)
            : base(con, tran, supressError, StorageID.SalesPerson) { }
    }

    public class AbstractDao : CommonStorageDaoGeneralInputBase, IAbstractDao
    {
        public AbstractDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError)
            : base(con, tran, supressError, StorageID.Abstract) { }
    }

    public class QuoteSubjectDao : CommonStorageDaoGeneralInputBase, IQuoteSubjectDao
    {
        public QuoteSubjectDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError)
            : base(con, tran, supressError, StorageID.QuoteSubject) { }
    }

    public class QuoteDeliveryDueDateDao : CommonStorageDaoGeneralInputBase, IQuoteDeliveryDueDateDao
    {
        public QuoteDeliveryDueDateDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError)
            : base(con, tran, supressError, StorageID.QuoteDeliveryDueDate) { }
    }

    public class QuoteDealProcessDao : CommonStorageDaoGeneralInputBase, IQuoteDealProcessDao
    {
        public QuoteDealProcessDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError)
            : base(con, tran, supressError, StorageID.QuoteDealProcesse) { }
    }

    public class QuoteDeliveryPlaceDao : CommonStorageDaoGeneralInputBase, IQuoteDeliveryPlaceDao
    {
        public QuoteDeliveryPlaceDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError)
            : base(con, tran, supressError, StorageID.QuoteDeliveryPlace) { }
    }

    public class QuoteExpirationDateDao : CommonStorageDaoGeneralInputBase, IQuoteExpirationDateDao
    {
        public QuoteExpirationDateDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError)
            : base(con, tran, supressError, StorageID.QuoteExpirationDate) { }
    }
}
