/*
 * Daos that keep their data in the common storage table, one row per fixed StorageID. The single
 * base serializes one model into that row. The list base reads the whole list through GetQuery,
 * edits it in memory using IsSameItem, and writes the full list back to the same row. Each
 * concrete Dao supplies only its StorageID and, for lists, how two items are matched. Every write
 * runs on the Dao's Connection and Transaction.
 */
namespace Obtato.Seikyu.Converter.Seikyu16.Data.DataSource.DaoImpl
{
    using System;
    using System.Data.SqlServerCe;
    using System.Linq;
    using Obtato.Seikyu.Converter.Seikyu16.Data.DataSource.DaoImpl.Models;
    using Obtato.Seikyu.Converter.Seikyu16.Model;

    /// <summary>
    /// 共通格納庫の 1 行にモデル 1 件を持つ Dao の基底クラスです。
    /// </summary>
    public abstract class CommonStorageDaoSingleBase<T> : CommonStorageDaoBase<T>
    {
        /// <summary>
        /// Fixed row ID in the common storage; every create, update and delete of this Dao targets
        /// this one row.
        /// </summary>
        private readonly Guid _id;

        protected CommonStorageDaoSingleBase(SqlCeConnection con, SqlCeTransaction tran, bool supressError, Guid id)
            : base(con, tran, supressError, id)
        {
            _id = id;
        }

        /// <summary>
        /// Create and update both serialize the model alone under the fixed ID, so the row holds
        /// just the latest model and nothing is merged.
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
            // Removes the whole row. The model argument is not read, because the row holds only
            // one model.
            CudCommands.ExecuteDelete(new Storage { ID = _id }, Connection, Transaction);
        }

        protected override bool IsMultiEntity
        {
            get { return false; }
        }
    }

    /// <summary>
    /// 共通格納庫の 1 行にモデルのリストを持つ Dao の基底クラスです。項目は IsSameItem で見分けます。
    /// </summary>
    public abstract class CommonStorageDaoListBase<T> : CommonStorageDaoBase<T>
    {
        /// <summary>
        /// Fixed row ID whose data is the serialized list of every item of this Dao.
        /// </summary>
        private readonly Guid _id;

        protected CommonStorageDaoListBase(SqlCeConnection con, SqlCeTransaction tran, bool supressError, Guid id)
            : base(con, tran, supressError, id)
        {
            _id = id;
        }

        /// <summary>二つの項目が同じものかどうか</summary>
        protected abstract bool IsSameItem(T x, T y);

        protected override Storage GetCreatingStorage(T model)
        {
            // Re-reads the current list and appends the model. No IsSameItem check is made, so
            // adding an item that is already present stores it twice. Example: a list [A, B] plus
            // C gives a row holding [A, B, C].
            var list = GetQuery().ToList();
            list.Add(model);
            return Storage.CreateStorage(_id, list);
        }

        protected override Storage GetUpdatingStorage(T model)
        {
            var list = GetQuery().ToList();
            // Replaces the first matching item in place, keeping its position. If nothing matches,
            // the unchanged list is written back and the model is not added.
            var index = list.FindIndex(item => IsSameItem(item, model));
            if (index != -1)
            {
                list[index] = model;
            }
            return Storage.CreateStorage(_id, list);
        }

        public override void Delete(T model)
        {
            // Deleting rewrites the row with the shortened list instead of removing the row, so
            // the row remains even when the list becomes empty. Example: [A, B, C] minus B writes
            // [A, C]; a model that matches nothing writes [A, B, C] again.
            var list = GetQuery().ToList();
            var index = list.FindIndex(item => IsSameItem(item, model));
            if (index != -1)
            {
                list.RemoveAt(index);
            }
            CudCommands.ExecuteUpdate(Storage.CreateStorage(_id, list), Connection, Transaction);
        }

        protected override bool IsMultiEntity
        {
            get { return true; }
        }
    }

    /// <summary>
    /// These Daos differ only in the StorageID they pass to the base; that ID picks the common
    /// storage row they read and write.
    /// </summary>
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

    public class SalesPersonDao : CommonStorageDaoGeneralInputBase, ISalesPersonDao
    {
        public SalesPersonDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError)
            : base(con, tran, supressError, StorageID.SalesPerson) { }
    }

    /// <summary>
    /// Favorites are matched by ID, so saving a favorite with an existing ID replaces the stored
    /// one.
    /// </summary>
    public class FavoriteDao : CommonStorageDaoListBase<Favorite>, IFavoriteDao
    {
        public FavoriteDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError)
            : base(con, tran, supressError, StorageID.Favorite) { }

        protected override bool IsSameItem(Favorite x, Favorite y)
        {
            return x.ID == y.ID;
        }
    }

    /// <summary>
    /// Entries are matched by FormID, so updating an entry for a form replaces the earlier entry
    /// for that form.
    /// </summary>
    public class RecentlyCreatedFormDao : CommonStorageDaoListBase<RecentlyCreatedForm>, IRecentlyCreatedFormDao
    {
        public RecentlyCreatedFormDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError)
            : base(con, tran, supressError, StorageID.RecentlyCreatedForm) { }

        protected override bool IsSameItem(RecentlyCreatedForm x, RecentlyCreatedForm y)
        {
            return x.FormID == y.FormID;
        }
    }

    public class SalesPersonSealDao : CommonStorageDaoListBase<SalesPersonSealWithFrecency>, ISalesPersonSealDao
    {
        public SalesPersonSealDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError)
            : base(con, tran, supressError, StorageID.SalesPersonSeal) { }

        /// <summary>画像の印は画像の ID、文字の印は文字列で見分けます。</summary>
        protected override bool IsSameItem(SalesPersonSealWithFrecency x, SalesPersonSealWithFrecency y)
        {
            // An image seal never matches a text seal. Example: two image seals with the same
            // ImageID match even if their SealString values differ; two text seals match only when
            // their strings are equal.
            return x.IsImage == y.IsImage && (x.IsImage ? x.ImageID == y.ImageID : x.SealString == y.SealString);
        }
    }

    /// <summary>
    /// Setting and Statics each occupy one row that holds a single model, so every save replaces
    /// the whole object.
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
}
