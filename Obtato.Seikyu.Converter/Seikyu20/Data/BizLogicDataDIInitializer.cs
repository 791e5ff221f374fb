/*
 * Registers the data-access layer in a Unity container: the DAO manager and factory, a logger
 * borrowed from the main application's container, storage commands keyed by table name, every DAO
 * wrapped in an interception pipeline, the caches, open generic query providers and registry
 * services. Initialize has to run on a container before any DAO is resolved from it. The main
 * container must already resolve ILogger, because that instance is fetched right away rather than
 * on demand. DAOs are later resolved with their connection and transaction passed in as parameter
 * overrides.
 */
namespace Obtato.Seikyu.Converter.Seikyu20.Data
{
    using System;
    using System.Data.SqlServerCe;

    using Unity;
    using Unity.Injection;
    using Unity.Lifetime;
    using Microsoft.Practices.Unity.InterceptionExtension;
    using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource;
    using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.Cache;
    using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.Core;
    using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.DaoImpl;
    using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.DaoImpl.DbCommands;
    using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.DaoImpl.Linq;
    using Obtato.Seikyu.Converter.Seikyu20.Data.ServiceAgent;

    /// <summary>
    /// 請求20 (19 も同じ形式) のデータアクセス層をコンテナに登録します。
    /// </summary>
    public class BizLogicDataDIInitializer
    {
        /// <summary>
        /// データアクセス層のクラスをコンテナに登録します。
        /// </summary>
        public void Initialize(IUnityContainer container)
        {
            // Interceptor と InterceptionBehavior を使う登録より先に拡張を追加する
            container.AddNewExtension<Interception>();

            // Both are transient, so each resolve builds a new object. The manager receives its
            // dbEngine, and the factory its con and tran, through the parameter overrides in
            // IUnityContainerExtensions.
            container.RegisterType<IDaoManager, DaoManager>();
            container.RegisterType<IDaoFactory, DaoFactory>();

            // ロガーは本体のコンテナのものを共有する
            container.RegisterInstance<Slf.ILogger>(Obtato.Seikyu.BizLogic.DI.UnitySingleton.Instance.Container.Resolve<Slf.ILogger>());

            // This is injected into DataAccessErrorMessageBehavior.Message through its Dependency
            // property, and each resolve creates a new instance.
            container.RegisterType<IDataAccessErrorMessage, DataAccessErrorMessage>();
            RegisterCommand(container);
            RegisterDao(container);
            // 既定のキャッシュは何も保持しない。レイアウトだけは名前付きの本物のキャッシュを共有する
            container.RegisterType<IKeyValueDataCache, DummyCache>();
            // With this lifetime manager, every resolve of this name returns one instance for the
            // life of the container, so entries set through one reference are seen through all
            // others. The unnamed DummyCache is transient.
            container.RegisterType<IKeyValueDataCache, LayoutTemplateCache>("LayoutTemplateCache", new ContainerControlledLifetimeManager());
            RegisterLinqProvider(container);
            RegisterService(container);
        }

        /// <summary>
        /// Entity commands are picked by resolving IStorageCrudCommands with the table name.
        /// Registering a second type under the same name replaces the first, so each Table constant
        /// must be distinct.
        /// </summary>
        private static void RegisterCommand(IUnityContainer container)
        {
            // 名前なしは共通格納領域、エンティティの格納テーブルはテーブル名の名前で登録する
            container.RegisterType<IStorageCrudCommands, CommonStorageCommands>();
            container.RegisterType<IStorageCrudCommands, CustomerCommands>(CustomerCommands.Table);
            container.RegisterType<IStorageCrudCommands, ProductCommands>(ProductCommands.Table);
            container.RegisterType<IStorageCrudCommands, FormCommands>(FormCommands.Table);
            container.RegisterType<IStorageCrudCommands, FormHistoryCommands>(FormHistoryCommands.Table);
            container.RegisterType<IStorageCrudCommands, FormTemplateCommands>(FormTemplateCommands.Table);
            container.RegisterType<IStorageCrudCommands, LayoutTemplateCommands>(LayoutTemplateCommands.Table);

            // 情報テーブルのコマンドは、モデルの属性からテーブルと列を決める
            container.RegisterType(typeof(ICudCommands<>), typeof(InfoTableCommands<>));
        }

        /// <summary>
        /// Every DAO gets the same constructor shape and interception stack. Each registration gets
        /// its own InjectionMember objects from a fresh call. Each DAO class needs a constructor
        /// taking (SqlCeConnection, SqlCeTransaction, bool), or resolving it fails.
        /// </summary>
        private static void RegisterDao(IUnityContainer container)
        {
            container.RegisterType<ICustomerDao, CustomerDao>(CreateDaoInjectionParameter());
            container.RegisterType<ICustomerInfoDao, CustomerInfoDao>(CreateDaoInjectionParameter());
            container.RegisterType<IProductDao, ProductDao>(CreateDaoInjectionParameter());
            container.RegisterType<IProductInfoDao, ProductInfoDao>(CreateDaoInjectionParameter());
            container.RegisterType<IFormDao, FormDao>(CreateDaoInjectionParameter());
            container.RegisterType<IFormInfoDao, FormInfoDao>(CreateDaoInjectionParameter());
            container.RegisterType<IFormHistoryDao, FormHistoryDao>(CreateDaoInjectionParameter());
            container.RegisterType<IFormHistoryInfoDao, FormHistoryInfoDao>(CreateDaoInjectionParameter());
            container.RegisterType<IFormTemplateDao, FormTemplateDao>(CreateDaoInjectionParameter());
            container.RegisterType<IFormTemplateInfoDao, FormTemplateInfoDao>(CreateDaoInjectionParameter());
            container.RegisterType<ILayoutTemplateDao, LayoutTemplateDao>(CreateDaoInjectionParameter());
            container.RegisterType<ILayoutTemplateInfoDao, LayoutTemplateInfoDao>(CreateDaoInjectionParameter());
            container.RegisterType<IImageDao, ImageDao>(CreateDaoInjectionParameter());
            container.RegisterType<ISeikyuVersionDao, SeikyuVersionDao>(CreateDaoInjectionParameter());
            container.RegisterType<ITaxRateTypeDao, TaxRateTypeDao>(CreateDaoInjectionParameter());
            container.RegisterType<ISettingDao, SettingDao>(CreateDaoInjectionParameter());
            container.RegisterType<IStaticsDao, StaticsDao>(CreateDaoInjectionParameter());
            container.RegisterType<ICourierFormSettingDao, CourierFormSettingDao>(CreateDaoInjectionParameter());
            container.RegisterType<IFavoriteDao, FavoriteDao>(CreateDaoInjectionParameter());
            container.RegisterType<IRecentlyCreatedFormDao, RecentlyCreatedFormDao>(CreateDaoInjectionParameter());
            container.RegisterType<ISalesPersonSealDao, SalesPersonSealDao>(CreateDaoInjectionParameter());
            container.RegisterType<ISalesPersonDao, SalesPersonDao>(CreateDaoInjectionParameter());
            container.RegisterType<IAbstractDao, AbstractDao>(CreateDaoInjectionParameter());
            container.RegisterType<IQuoteSubjectDao, QuoteSubjectDao>(CreateDaoInjectionParameter());
            container.RegisterType<IQuoteDeliveryDueDateDao, QuoteDeliveryDueDateDao>(CreateDaoInjectionParameter());
            container.RegisterType<IQuoteDealProcessDao, QuoteDealProcessDao>(CreateDaoInjectionParameter());
            container.RegisterType<IQuoteDeliveryPlaceDao, QuoteDeliveryPlaceDao>(CreateDaoInjectionParameter());
            container.RegisterType<IQuoteExpirationDateDao, QuoteExpirationDateDao>(CreateDaoInjectionParameter());
        }

        /// <summary>
        /// For example, resolving IStorageQueryProvider&lt;T&gt; for an entity type T creates
        /// StorageQueryProvider&lt;T&gt; with the same T. None of these are singletons.
        /// </summary>
        private static void RegisterLinqProvider(IUnityContainer container)
        {
            // ジェネリックの登録は、要求された型引数ごとに閉じられる
            container.RegisterType(typeof(ILinqTableQueryProviderInterceptor<>), typeof(LinqTableQueryProviderInterceptor<>));
            container.RegisterType(typeof(IKeyValueQueryProvider<>), typeof(KeyValueQueryProvider<>));
            container.RegisterType(typeof(IStorageQueryProvider<>), typeof(StorageQueryProvider<>));
        }

        private static void RegisterService(IUnityContainer container)
        {
            // The unnamed registration is the default returned by Resolve<IRegistoryService>().
            // The DBS, HKLM and ZipDic variants are reached only by resolving with those names.
            // Each registration is its own singleton, so the four share no instance.
            container.RegisterType<IRegistoryService, RegistoryService>(new ContainerControlledLifetimeManager());
            container.RegisterType<IRegistoryService, RegistoryServiceDBS>("DBS", new ContainerControlledLifetimeManager());
            container.RegisterType<IRegistoryService, RegistoryServiceHKLM>("HKLM", new ContainerControlledLifetimeManager());
            container.RegisterType<IRegistoryService, RegistoryServiceZipDic>("ZipDic", new ContainerControlledLifetimeManager());
        }

        /// <summary>
        /// DAO の登録情報を作成します。
        /// 接続・トランザクションは解決するときに ParameterOverride で渡します。
        /// 登録・更新・削除は、エラーメッセージ、例外の変換、ログ、トランザクションの順に挟みます。
        /// </summary>
        private static InjectionMember[] CreateDaoInjectionParameter()
        {
            // Behaviors run in list order on the way in and in reverse on the way out, so
            // TransactionManagerBehavior sits next to the DAO. A failing Create, for example, is
            // logged on entry by LogBehavior. DataAccessExceptionBehavior then logs the error and
            // wraps it as DataAccessException, and DataAccessErrorMessageBehavior calls Show
            // unless SupressError is set. InterfaceInterceptor only sees calls made through the
            // registered interface. The null, null and false constructor values apply unless the
            // con, tran and supressError overrides replace them.
            return new InjectionMember[]
            {
                new InjectionConstructor(new object[]
                {
                    new InjectionParameter<SqlCeConnection>(null),
                    new InjectionParameter<SqlCeTransaction>(null),
                    new InjectionParameter<bool>(false) // supressError
                }),
                new Interceptor<InterfaceInterceptor>(),
                new InterceptionBehavior<DataAccessErrorMessageBehavior>(),
                new InterceptionBehavior<DataAccessExceptionBehavior>(),
                new InterceptionBehavior<LogBehavior>(),
                new InterceptionBehavior<TransactionManagerBehavior>()
            };
        }
    }
}
