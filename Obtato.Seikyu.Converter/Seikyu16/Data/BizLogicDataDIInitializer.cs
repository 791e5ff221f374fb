/*
 * Configures a Unity container with the converter's data-access layer. It turns on interception,
 * maps the DAO manager and factory, and takes the logger from the shared BizLogic container. It
 * then registers command classes, DAOs, caches, LINQ query providers, the environment and the
 * registry services. Registrations only affect resolves made after Initialize has run. Every DAO
 * registration uses CreateDaoInjectionParameter, which fixes the constructor arguments and wraps
 * the DAO in an interface proxy that runs the error-message and transaction behaviors around each
 * call.
 */
namespace Obtato.Seikyu.Converter.Seikyu16.Data
{
    using System;
    using System.Data.SqlServerCe;

    using Unity;
    using Unity.Lifetime;
    using Unity.Injection;
    using Microsoft.Practices.Unity.InterceptionExtension;
    using Obtato.Common;
    using Common = Obtato.Seikyu.BizLogic.Data;
    using Obtato.Common.Core;
    using Obtato.Seikyu.Converter.Seikyu16.Data.DataSource;
    using Obtato.Seikyu.Converter.Seikyu16.Data.DataSource.DaoImpl;

    [CoverageExclusive("請求16のテスト済みクラスをコンバート用に配置したもののため")]
    public class BizLogicDataDIInitializer
    {

        /// <summary>
        /// ビジネスロジック層のデータアクセス層クラスへの依存注入を行います。
        /// </summary>
        public void Initialize(IUnityContainer container)
        {
            // The Interceptor and InterceptionBehavior members used by RegisterDao and
            // RegisterLinqProvider only produce proxies when the Interception extension is
            // present, so it is added before any of those registrations.
            container.AddNewExtension<Interception>();

            // No lifetime manager is given, so Unity's default transient lifetime applies and each
            // resolve of IDaoManager or IDaoFactory builds a new object.
            container.RegisterType<DataSource.IDaoManager, DataSource.DaoManager>();

            container.RegisterType<DataSource.IDaoFactory, DataSource.DaoFactory>();

            // The logger is resolved from the BizLogic singleton container at this moment and that
            // object is registered as an instance, so both containers hand out the same logger.
            // The singleton container must already be able to resolve ILogger when Initialize
            // runs.
            container.RegisterInstance<Slf.ILogger>(Obtato.Seikyu.BizLogic.DI.UnitySingleton.Instance.Container.Resolve<Slf.ILogger>());
            
            container.RegisterType<DataSource.Core.IDataAccessErrorMessage, DataAccessErrorMessage>();
            RegisterCommand(container);
            RegisterDao(container);
            RegisterDataSourceUtilities(container);
            // An unnamed resolve of IKeyValueDataCache returns a new DummyCache, which stores
            // nothing.
            container.RegisterType<DataSource.Cache.IKeyValueDataCache, DataSource.Cache.DummyCache>();
            // A resolve by the name LayoutTemplateCache returns one LayoutTemplateCache kept for
            // the container's lifetime, so every consumer of that name shares a single dictionary.
            container.RegisterType<DataSource.Cache.IKeyValueDataCache, DataSource.Cache.LayoutTemplateCache>("LayoutTemplateCache", new ContainerControlledLifetimeManager());
            RegisterLinqProvider(container);
            container.RegisterType<Obtato.Seikyu.Converter.Seikyu16.Model.IEnvironmentImpl, Obtato.Seikyu.Converter.Seikyu16.Model.EnvironmentImpl>();
            RegisterService(container);
        }

        /// <summary>
        /// Registers the storage CRUD command classes and the per-model CUD command classes. The
        /// unnamed IStorageCrudCommands mapping is CommonStorageCommands, and each named mapping
        /// below replaces it for one DAO.
        /// </summary>
        private static void RegisterCommand(IUnityContainer container)
        {   
            //CudCommands基底クラスへ依存注入するコマンドは、必ずデフォルトの依存注入情報より先に依存注入を行う
            container.RegisterType<DataSource.DaoImpl.DbCommands.IStorageCrudCommands, DataSource.DaoImpl.DbCommands.CommonStorageCommands >();
            // Named registrations use the DAO's full type name as the key. For example, a resolve
            // of IStorageCrudCommands with the name typeof(CustomerDao).FullName yields
            // CustomerCommands, while a resolve without a name yields CommonStorageCommands.
            container.RegisterType<DataSource.DaoImpl.DbCommands.IStorageCrudCommands, DataSource.DaoImpl.DbCommands.CustomerCommands>(typeof(DataSource.DaoImpl.CustomerDao).FullName);
            container.RegisterType<DataSource.DaoImpl.DbCommands.IStorageCrudCommands, DataSource.DaoImpl.DbCommands.FormCommands>(typeof(DataSource.DaoImpl.FormDao).FullName);
            container.RegisterType<DataSource.DaoImpl.DbCommands.IStorageCrudCommands, DataSource.DaoImpl.DbCommands.FormHistoryCommands>(typeof(DataSource.DaoImpl.FormHistoryDao).FullName);
            container.RegisterType<DataSource.DaoImpl.DbCommands.IStorageCrudCommands, DataSource.DaoImpl.DbCommands.FormTemplateCommands>(typeof(DataSource.DaoImpl.FormTemplateDao).FullName);
            container.RegisterType<DataSource.DaoImpl.DbCommands.IStorageCrudCommands, DataSource.DaoImpl.DbCommands.LayoutTemplateCommands>(typeof(DataSource.DaoImpl.LayoutTemplateDao).FullName);
            container.RegisterType<DataSource.DaoImpl.DbCommands.IStorageCrudCommands, DataSource.DaoImpl.DbCommands.ProductCommands>(typeof(DataSource.DaoImpl.ProductDao).FullName);
            
            // ICudCommands is registered once per closed generic type, with one commands class for
            // each model type. A model type not listed here has no mapping for ICudCommands of
            // that type.
            container.RegisterType<DataSource.DaoImpl.DbCommands.ICudCommands<Obtato.Seikyu.Converter.Seikyu16.Model.CustomerInfo>, DataSource.DaoImpl.DbCommands.CustomerInfoCommands>();
            container.RegisterType<DataSource.DaoImpl.DbCommands.ICudCommands<Obtato.Seikyu.Converter.Seikyu16.Model.FormInfo>, DataSource.DaoImpl.DbCommands.FormInfoCommands>();
            container.RegisterType<DataSource.DaoImpl.DbCommands.ICudCommands<Obtato.Seikyu.Converter.Seikyu16.Model.FormHistoryInfo>, DataSource.DaoImpl.DbCommands.FormHistoryInfoCommands>();
            container.RegisterType<DataSource.DaoImpl.DbCommands.ICudCommands<Obtato.Seikyu.Converter.Seikyu16.Model.FormTemplateInfo>, DataSource.DaoImpl.DbCommands.FormTemplateInfoCommands>();
            container.RegisterType<DataSource.DaoImpl.DbCommands.ICudCommands<Obtato.Seikyu.Converter.Seikyu16.Model.LayoutTemplateInfo>, DataSource.DaoImpl.DbCommands.LayoutTemplateInfoCommands>();
            container.RegisterType<DataSource.DaoImpl.DbCommands.ICudCommands<Obtato.Seikyu.Converter.Seikyu16.Model.ProductInfo>, DataSource.DaoImpl.DbCommands.ProductInfoCommands>();
            container.RegisterType<DataSource.DaoImpl.DbCommands.ICudCommands<Obtato.Seikyu.Converter.Seikyu16.Model.SeikyuVersion>, DataSource.DaoImpl.DbCommands.SeikyuVersionCommands>();
            container.RegisterType<DataSource.DaoImpl.DbCommands.ICudCommands<Obtato.Seikyu.Converter.Seikyu16.Model.TaxType>, DataSource.DaoImpl.DbCommands.TaxTypeCommands>();
            container.RegisterType<DataSource.DaoImpl.DbCommands.ICudCommands<Obtato.Seikyu.Converter.Seikyu16.Model.TaxRate>, DataSource.DaoImpl.DbCommands.TaxRateCommands>();
            container.RegisterType<DataSource.DaoImpl.DbCommands.ICudCommands<Obtato.Seikyu.Converter.Seikyu16.Model.TaxRateType>, DataSource.DaoImpl.DbCommands.TaxRateTypeCommands>();
        }

        private static void RegisterDao(IUnityContainer container)
        {
            // CreateDaoInjectionParameter is called again for each registration, so every DAO gets
            // its own array of injection members. Each array carries the same constructor
            // arguments and the same interceptor and behavior setup, and IAbstractDao is
            // configured the same way as the concrete DAOs.
            container.RegisterType<DataSource.IAbstractDao, DataSource.DaoImpl.AbstractDao>(CreateDaoInjectionParameter(container));
            container.RegisterType<DataSource.ICustomerDao,DataSource.DaoImpl.CustomerDao>(CreateDaoInjectionParameter(container));
            container.RegisterType<DataSource.ICustomerInfoDao, DataSource.DaoImpl.CustomerInfoDao>(CreateDaoInjectionParameter(container));
            container.RegisterType<DataSource.IFavoriteDao, DataSource.DaoImpl.FavoriteDao>(CreateDaoInjectionParameter(container));
            container.RegisterType<DataSource.IFormDao, DataSource.DaoImpl.FormDao>(CreateDaoInjectionParameter(container));
            container.RegisterType<DataSource.IFormInfoDao, DataSource.DaoImpl.FormInfoDao>(CreateDaoInjectionParameter(container));
            container.RegisterType<DataSource.IFormHistoryDao, DataSource.DaoImpl.FormHistoryDao>(CreateDaoInjectionParameter(container));
            container.RegisterType<DataSource.IFormHistoryInfoDao, DataSource.DaoImpl.FormHistoryInfoDao>(CreateDaoInjectionParameter(container));
            container.RegisterType<DataSource.IFormTemplateDao, DataSource.DaoImpl.FormTemplateDao>(CreateDaoInjectionParameter(container));
            container.RegisterType<DataSource.IFormTemplateInfoDao, DataSource.DaoImpl.FormTemplateInfoDao>(CreateDaoInjectionParameter(container));
            container.RegisterType<ILayoutTemplateDao, LayoutTemplateDao>(CreateDaoInjectionParameter(container));
            container.RegisterType<ILayoutTemplateInfoDao, LayoutTemplateInfoDao>(CreateDaoInjectionParameter(container));
            container.RegisterType<IProductInfoDao, ProductInfoDao>(CreateDaoInjectionParameter(container));
            container.RegisterType<IProductDao, ProductDao>(CreateDaoInjectionParameter(container));
            container.RegisterType<IQuoteSubjectDao, QuoteSubjectDao>(CreateDaoInjectionParameter(container));
            container.RegisterType<IQuoteDeliveryDueDateDao, QuoteDeliveryDueDateDao>(CreateDaoInjectionParameter(container));
            container.RegisterType<IQuoteDealProcessDao, QuoteDealProcessDao>(CreateDaoInjectionParameter(container));
            container.RegisterType<IQuoteDeliveryPlaceDao, QuoteDeliveryPlaceDao>(CreateDaoInjectionParameter(container));
            container.RegisterType<IQuoteExpirationDateDao, QuoteExpirationDateDao>(CreateDaoInjectionParameter(container));
            container.RegisterType<IRecentlyCreatedFormDao, RecentlyCreatedFormDao>(CreateDaoInjectionParameter(container));
            container.RegisterType<ISeikyuVersionDao, SeikyuVersionDao>(CreateDaoInjectionParameter(container));
            container.RegisterType<ISalesPersonDao, SalesPersonDao>(CreateDaoInjectionParameter(container));
            container.RegisterType<ISalesPersonSealDao, SalesPersonSealDao>(CreateDaoInjectionParameter(container));
            container.RegisterType<ISettingDao, SettingDao>(CreateDaoInjectionParameter(container));
            container.RegisterType<IStaticsDao, StaticsDao>(CreateDaoInjectionParameter(container));
            container.RegisterType<ITaxTypeDao, TaxTypeDao>(CreateDaoInjectionParameter(container));
            container.RegisterType<ITaxRateDao, TaxRateDao>(CreateDaoInjectionParameter(container));
            container.RegisterType<ITaxRateTypeDao, TaxRateTypeDao>(CreateDaoInjectionParameter(container));            
        }

        private static void RegisterDataSourceUtilities(IUnityContainer container)
        {
        }

        private static void RegisterLinqProvider(IUnityContainer container)
        {
            // These are open generic mappings: resolving IStorageQueryProvider of CustomerInfo,
            // for example, builds StorageQueryProvider of CustomerInfo. The two providers below
            // are also wrapped in an interface interceptor, while this interceptor type is not.
            container.RegisterType(typeof(DataSource.DaoImpl.Linq.ILinqTableQueryProviderInterceptor<>), typeof(DataSource.DaoImpl.Linq.LinqTableQueryProviderInterceptor<>));
            container.RegisterType(typeof(DataSource.DaoImpl.Linq.IKeyValueQueryProvider<>), typeof(DataSource.DaoImpl.Linq.KeyValueQueryProvider<>), new Interceptor<InterfaceInterceptor>());
            container.RegisterType(typeof(DataSource.DaoImpl.Linq.IStorageQueryProvider<>), typeof(DataSource.DaoImpl.Linq.StorageQueryProvider<>), new Interceptor<InterfaceInterceptor>());
        }

        private static void RegisterService(IUnityContainer container)
        {
            // The unnamed mapping and the three named ones all use
            // ContainerControlledLifetimeManager, so the container creates at most one object per
            // name and returns it to every later resolve of that name. The unnamed resolve gives
            // RegistoryService, and the names DBS, HKLM and ZipDic pick the other classes.
            container.RegisterType<ServiceAgent.IRegistoryService, ServiceAgent.RegistoryService>(new ContainerControlledLifetimeManager());
            container.RegisterType<ServiceAgent.IRegistoryService, ServiceAgent.RegistoryServiceDBS>("DBS", new ContainerControlledLifetimeManager());
            container.RegisterType<ServiceAgent.IRegistoryService, ServiceAgent.RegistoryServiceHKLM>("HKLM", new ContainerControlledLifetimeManager());
            container.RegisterType<ServiceAgent.IRegistoryService, ServiceAgent.RegistoryServiceZipDic>("ZipDic", new ContainerControlledLifetimeManager());
        }

        /// <summary>
        /// Daoクラス用依存注入情報を生成します。
        /// </summary>
        private static InjectionMember[] CreateDaoInjectionParameter(IUnityContainer container)
        {
            // The InjectionConstructor selects the DAO constructor taking a SqlCeConnection, a
            // SqlCeTransaction and a bool, and passes null, null and false. The arguments are
            // typed InjectionParameter values so each null carries its parameter type for matching
            // that constructor. Interceptor with InterfaceInterceptor makes the resolve return a
            // proxy over the DAO's interface. The behaviors run in the listed order, so
            // DataAccessErrorMessageBehavior wraps TransactionManagerBehavior and sees each call's
            // result after the transaction behavior has finished.
            return new InjectionMember[]
            {
                new InjectionConstructor(new Object[]
                    { 
                        new InjectionParameter<SqlCeConnection>(null),
                        new InjectionParameter<SqlCeTransaction>(null),
                        new InjectionParameter<bool>(false) // supressError
                    }),
                new Interceptor<InterfaceInterceptor>(),
                new InterceptionBehavior<DataSource.Core.DataAccessErrorMessageBehavior>(),
                new InterceptionBehavior<DataSource.Core.TransactionManagerBehavior>()
            };
        }

    }


}
