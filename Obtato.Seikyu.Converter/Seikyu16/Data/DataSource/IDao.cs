/*
 * Declares the contracts of the data layer: a DAO per model type with query, create, update and
 * delete; a factory for DAOs that share one connection and transaction; and the manager that hands
 * out both. The typed interfaces at the end are what callers pass to GetDao<T>. Several of them
 * share a model type, such as IFormDao and IFormTemplateDao over FormBase, or the GeneralInput
 * DAOs, so only the interface type tells them apart.
 */
namespace Obtato.Seikyu.Converter.Seikyu16.Data.DataSource
{
    using System;
    using System.Data.SqlServerCe;
    using System.Linq;
    using Obtato.Seikyu.Converter.Seikyu16.Model;

    /// <summary>
    /// Dao の共通部分です。
    /// </summary>
    public interface IDao
    {
        /// <summary>データアクセス例外でメッセージを表示しない場合は true。</summary>
        bool SupressError { get; set; }
    }

    /// <summary>
    /// モデルの読み書きを行う Dao です。
    /// </summary>
    /// <typeparam name="T">モデルの型</typeparam>
    public interface IDao<T> : IDao
    {
        /// <summary>
        /// Returns an IQueryable that callers compose with LINQ; where its provider derives from
        /// QueryProviderBase, filtering happens in memory after a full load.
        /// </summary>
        IQueryable<T> GetQuery();

        void Create(T model);

        void Update(T model);

        void Delete(T model);
    }

    /// <summary>
    /// 接続とトランザクションを持つクラスです。
    /// </summary>
    public interface IConnectionInfo
    {
        SqlCeConnection Connection { get; set; }

        SqlCeTransaction Transaction { get; set; }
    }

    /// <summary>
    /// 一つの接続とトランザクションを共有する Dao を作ります。
    /// </summary>
    public interface IDaoFactory
    {
        /// <summary>
        /// Unlike IDaoManager.GetDao, T has no IDao constraint here.
        /// </summary>
        T GetDao<T>();
    }

    /// <summary>
    /// Dao とトランザクションを管理します。
    /// </summary>
    public interface IDaoManager
    {
        T GetDao<T>() where T : IDao;

        T GetDao<T>(bool supressError) where T : IDao;

        /// <summary>
        /// The action receives a factory whose DAOs share one open connection and transaction;
        /// DaoManager commits when the action returns and rolls back on any exception.
        /// </summary>
        void Transaction(Action<IDaoFactory> action);
    }

    /// <summary>
    /// IAbstractDao and the Quote and SalesPerson DAOs below all use GeneralInput as their model.
    /// </summary>
    public interface IAbstractDao : IDao<GeneralInput> { }
    public interface ICustomerDao : IDao<Customer> { }
    public interface ICustomerInfoDao : IDao<CustomerInfo> { }
    public interface IFavoriteDao : IDao<Favorite> { }
    public interface IFormDao : IDao<FormBase> { }
    public interface IFormInfoDao : IDao<FormInfo> { }
    public interface IFormHistoryDao : IDao<FormHistory> { }
    public interface IFormHistoryInfoDao : IDao<FormHistoryInfo> { }
    public interface IFormTemplateDao : IDao<FormBase> { }
    public interface IFormTemplateInfoDao : IDao<FormTemplateInfo> { }
    public interface ILayoutTemplateDao : IDao<LayoutBase> { }
    public interface ILayoutTemplateInfoDao : IDao<LayoutTemplateInfo> { }
    public interface IProductDao : IDao<Product> { }
    public interface IProductInfoDao : IDao<ProductInfo> { }
    public interface IQuoteDealProcessDao : IDao<GeneralInput> { }
    public interface IQuoteDeliveryDueDateDao : IDao<GeneralInput> { }
    public interface IQuoteDeliveryPlaceDao : IDao<GeneralInput> { }
    public interface IQuoteExpirationDateDao : IDao<GeneralInput> { }
    public interface IQuoteSubjectDao : IDao<GeneralInput> { }
    public interface IRecentlyCreatedFormDao : IDao<RecentlyCreatedForm> { }
    public interface ISalesPersonDao : IDao<GeneralInput> { }
    /// <summary>
    /// Its model is the seal type that also implements IFrecency.
    /// </summary>
    public interface ISalesPersonSealDao : IDao<SalesPersonSealWithFrecency> { }
    public interface ISeikyuVersionDao : IDao<SeikyuVersion> { }
    public interface ISettingDao : IDao<Setting> { }
    public interface IStaticsDao : IDao<Statics> { }
    public interface ITaxRateDao : IDao<TaxRate> { }
    public interface ITaxRateTypeDao : IDao<TaxRateType> { }
    public interface ITaxTypeDao : IDao<TaxType> { }
}
