/*
 * Declares the DAO contract. The non-generic IDao carries the SupressError flag so any DAO can be
 * handled without knowing its model, and IDao<T> adds a composable query plus create, update and
 * delete for one model type. The empty interfaces after it fix T and give the container a distinct
 * type to resolve for each store.
 */
using System.Linq;
using Obtato.Seikyu.Converter.Seikyu20.Model;

namespace Obtato.Seikyu.Converter.Seikyu20.Data.DataSource
{
    /// <summary>
    /// DAO の共通インターフェース
    /// </summary>
    public interface IDao
    {
        /// <summary>
        /// エラー発生時にメッセージを表示しない場合 true
        /// </summary>
        bool SupressError { get; set; }
    }

    /// <summary>
    /// モデルを読み書きする DAO
    /// </summary>
    /// <typeparam name="T">モデルの型</typeparam>
    public interface IDao<T> : IDao
    {
        /// <summary>
        /// クエリを取得します。
        /// </summary>
        IQueryable<T> GetQuery();

        /// <summary>
        /// 新規登録します。
        /// </summary>
        void Create(T model);

        /// <summary>
        /// 更新します。
        /// </summary>
        void Update(T model);

        /// <summary>
        /// 削除します。
        /// </summary>
        void Delete(T model);
    }

    /// <summary>
    /// Callers ask for a DAO by its interface, as InvoiceInfoXMLManager does with
    /// GetDao&lt;ICourierFormSettingDao&gt;(), and then add operators such as FirstOrDefault to
    /// GetQuery.
    /// </summary>
    public interface ICustomerDao : IDao<Customer> { }
    public interface ICustomerInfoDao : IDao<CustomerInfo> { }
    public interface IProductDao : IDao<Product> { }
    public interface IProductInfoDao : IDao<ProductInfo> { }
    /// <summary>
    /// IFormDao and IFormTemplateDao share the model FormBase, so only the interface type chosen
    /// decides which store is read or written.
    /// </summary>
    public interface IFormDao : IDao<FormBase> { }
    public interface IFormInfoDao : IDao<FormInfo> { }
    public interface IFormHistoryDao : IDao<FormHistory> { }
    public interface IFormHistoryInfoDao : IDao<FormHistoryInfo> { }
    public interface IFormTemplateDao : IDao<FormBase> { }
    public interface IFormTemplateInfoDao : IDao<FormTemplateInfo> { }
    public interface ILayoutTemplateDao : IDao<LayoutBase> { }
    public interface ILayoutTemplateInfoDao : IDao<LayoutTemplateInfo> { }
    public interface IImageDao : IDao<Image> { }
    public interface ISeikyuVersionDao : IDao<SeikyuVersion> { }
    public interface ITaxRateTypeDao : IDao<TaxRateType> { }
    public interface ISettingDao : IDao<Setting> { }
    public interface IStaticsDao : IDao<Statics> { }
    public interface ICourierFormSettingDao : IDao<CourierFormSetting> { }
    public interface IFavoriteDao : IDao<Favorite> { }
    public interface IRecentlyCreatedFormDao : IDao<RecentlyCreatedForm> { }
    /// <summary>
    /// The seal DAO works on SalesPersonSealWithFrecency, the seal type that also carries usage
    /// history. The seven input-candidate interfaces that follow all use GeneralInput and likewise
    /// differ only by type.
    /// </summary>
    public interface ISalesPersonSealDao : IDao<SalesPersonSealWithFrecency> { }

    /// <summary>
    /// 担当者の入力候補
    /// </summary>
    public interface ISalesPersonDao : IDao<GeneralInput> { }

    /// <summary>
    /// 概要の入力候補
    /// </summary>
    public interface IAbstractDao : IDao<GeneralInput> { }

    /// <summary>
    /// 見積件名の入力候補
    /// </summary>
    public interface IQuoteSubjectDao : IDao<GeneralInput> { }

    /// <summary>
    /// 納入期限の入力候補
    /// </summary>
    public interface IQuoteDeliveryDueDateDao : IDao<GeneralInput> { }

    /// <summary>
    /// 取引方法の入力候補
    /// </summary>
    public interface IQuoteDealProcessDao : IDao<GeneralInput> { }

    /// <summary>
    /// 納入場所の入力候補
    /// </summary>
    public interface IQuoteDeliveryPlaceDao : IDao<GeneralInput> { }

    /// <summary>
    /// 有効期限の入力候補
    /// </summary>
    public interface IQuoteExpirationDateDao : IDao<GeneralInput> { }
}
