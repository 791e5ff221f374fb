/*
 * Registers the data access layer in a Unity container: the DAO manager and factory, every DAO
 * with its constructor defaults and interception pipeline, the data source utilities, the two
 * caches and the services. Initialize() fills the shared UnitySingleton container, while the
 * overload fills whatever container it is given. The interception extension is added before any
 * registration that names an interceptor or a behavior. Registrations without a lifetime manager
 * give a new instance on each resolve, and those with ContainerControlledLifetimeManager give one
 * instance per container.
 */
namespace Obtato.Seikyu.BizLogic.Data
{
    using System.Data.SQLite;

    using Unity;
    using Unity.Injection;
    using Unity.Lifetime;
    using Microsoft.Practices.Unity.InterceptionExtension;
    using Obtato.Seikyu.BizLogic.Data.DataSource;
    using Obtato.Seikyu.BizLogic.Data.DataSource.Cache;
    using Obtato.Seikyu.BizLogic.Data.DataSource.Core;
    using Obtato.Seikyu.BizLogic.Data.DataSource.DaoImpl;
    using Obtato.Seikyu.BizLogic.Data.DataSourceUtlities;
    using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
    using Obtato.Seikyu.BizLogic.DI;

    /// <summary>
    /// データアクセス層 (DAO、データソースのユーティリティ、サービスエージェント) を UnitySingleton のコンテナに登録します。
    /// IDataAccessErrorMessage と Slf.ILogger は、本体が先に登録します。
    /// </summary>
    public class BizLogicDataDIInitializer : IDIInitializer
    {
        /// <summary>
        /// Delegates to the overload with the container held by UnitySingleton, so every
        /// registration lands in that one shared container.
        /// </summary>
        public void Initialize()
        {
            Initialize(UnitySingleton.Instance.Container);
        }

        /// <summary>
        /// ビジネスロジック層のデータアクセス層クラスへの依存注入を行います。
        /// </summary>
        public void Initialize(IUnityContainer container)
        {
            // Interceptor と InterceptionBehavior を使う登録より先に拡張を追加する
            container.AddNewExtension<Interception>();

            // Both are transient, so each resolve builds a new manager or factory. The
            // IUnityContainerExtensions methods use this to pass a database engine, or a
            // connection and a transaction, into the constructor by parameter name.
            container.RegisterType<IDaoManager, DaoManager>();
            container.RegisterType<IDaoFactory, DaoFactory>();

            // Unity resolves lazily, so the order of these calls matters only where an interface
            // is registered twice under the same name, and there the later registration wins.
            RegisterDao(container);
            RegisterDataSourceUtilities(container);
            // 既定のキャッシュは何も保持しない。レイアウトだけは名前付きの本物のキャッシュを共有する
            container.RegisterType<IKeyValueDataCache, DummyCache>();
            // Resolving IKeyValueDataCache without a name gives a DummyCache. Callers must ask for
            // the exact name "LayoutTemplateCache" to get the single per-container instance, whose
            // contents survive between resolves.
            container.RegisterType<IKeyValueDataCache, LayoutTemplateCache>("LayoutTemplateCache", new ContainerControlledLifetimeManager());
            RegisterService(container);
        }

        /// <summary>
        /// Each DAO gets its own freshly built InjectionMember array from
        /// CreateDaoInjectionParameter, so every registration carries the same constructor defaults
        /// and the same four interception behaviors.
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
            container.RegisterType<ITaxTypeDao, TaxTypeDao>(CreateDaoInjectionParameter());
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

        private static void RegisterDataSourceUtilities(IUnityContainer container)
        {
            // These three utilities are transient, so each resolve gets a new instance and they
            // share no state.
            container.RegisterType<IFormBaseUtility, FormBaseUtility>();
            container.RegisterType<ILayoutTemplateUtility, LayoutTemplateUtility>();
            container.RegisterType<ITaxTypeUtility, TaxTypeUtility>();
            // 読み込んだ税率区分の一覧を保持するので、ひとつのインスタンスを共有する
            container.RegisterType<ITaxRateTypeUtility, TaxRateTypeUtility>(new ContainerControlledLifetimeManager());
        }

        private static void RegisterService(IUnityContainer container)
        {
            // The unnamed IRegistoryService and the ones named "HKLM", "DBS" and "ZipDic" are
            // separate registrations of one interface. Each is a singleton of its own
            // implementation, and resolving without a name returns the RegistoryService instance.
            container.RegisterType<IRegistoryService, RegistoryService>(new ContainerControlledLifetimeManager());
            container.RegisterType<IRegistoryService, RegistoryServiceHKLM>("HKLM", new ContainerControlledLifetimeManager());
            container.RegisterType<IRegistoryService, RegistoryServiceDBS>("DBS", new ContainerControlledLifetimeManager());
            container.RegisterType<IRegistoryService, RegistoryServiceZipDic>("ZipDic", new ContainerControlledLifetimeManager());
            container.RegisterType<IOpeLogService, OpeLogService>(new ContainerControlledLifetimeManager());
            container.RegisterType<IZipService, ZipService>(new ContainerControlledLifetimeManager());
            // Without a name, IDotNetZipService gives DotNetZipService, and the name "Directory"
            // gives DotNetZipDirectoryService. Both are created anew on each resolve.
            container.RegisterType<IDotNetZipService, DotNetZipService>();
            container.RegisterType<IDotNetZipService, DotNetZipDirectoryService>("Directory");
            // An open generic mapping: resolving IXmlSerializerService<T> for any T builds a new
            // XmlSerializerService<T> with that same T.
            container.RegisterType(typeof(IXmlSerializerService<>), typeof(XmlSerializerService<>));
            container.RegisterType<ISeikyuOldVersionRegistryService, SeikyuOldVersionRegistryService>();
            container.RegisterType<IFileSystemService, FileSystemService>();
            container.RegisterType<IFileHistoryService, FileHistoryService>();
            container.RegisterType<IEncryptionManager, EncryptionManager>();
            container.RegisterType<IAtenaService, AtenaService>();
            container.RegisterType<ISupportHelperService, SupportHelperService>();
            container.RegisterType<ICenterService, CenterService>();
            container.RegisterType<IHanbaiExportLayoutService, HanbaiExportLayoutService>();
            container.RegisterType<IJumpListService, JumpListService>();
            container.RegisterType<ICsvService, CsvService>();
        }

        /// <summary>
        /// Daoクラス用依存注入情報を生成します。
        /// 接続とトランザクションは GetDao / DaoFactory が上書きします。
        /// </summary>
        private static InjectionMember[] CreateDaoInjectionParameter()
        {
            // Unity picks the DAO constructor that takes a SQLiteConnection, a SQLiteTransaction
            // and a bool, in that order, and the typed nulls let it match that constructor. The
            // behaviors form a pipeline in list order, so DataAccessErrorMessageBehavior wraps
            // DataAccessExceptionBehavior and sees the DataAccessException it produces. If the two
            // were swapped, the message would never be shown. InterfaceInterceptor proxies only
            // calls made through the DAO interface.
            return new InjectionMember[]
            {
                new InjectionConstructor(new object[]
                {
                    new InjectionParameter<SQLiteConnection>(null),
                    new InjectionParameter<SQLiteTransaction>(null),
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
