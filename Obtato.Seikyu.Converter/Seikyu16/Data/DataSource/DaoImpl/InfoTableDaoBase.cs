/*
 * Generic DAO for tables mapped through LINQ to SQL. Reads give the interceptor provider a
 * DataContext built at construction and wrap it in a Query<T>. Create, Update and Delete pass the
 * model unchanged to the injected ICudCommands<T> with the held Connection and Transaction. Unlike
 * the storage-based bases, it computes no frecency score and uses no cache. The class constraint
 * on T matches the reference-type requirement of DataContext tables. The concrete DAOs below only
 * fix T and their DAO interface and pass the constructor arguments through.
 */
namespace Obtato.Seikyu.Converter.Seikyu16.Data.DataSource.DaoImpl
{
    using System.Data.Linq;
    using System.Data.SqlServerCe;
    using System.Linq;
    using Unity;
    using Obtato.Seikyu.Converter.Seikyu16.Data.DataSource.Core;
    using Obtato.Seikyu.Converter.Seikyu16.Data.DataSource.DaoImpl.DbCommands;
    using Obtato.Seikyu.Converter.Seikyu16.Data.DataSource.DaoImpl.Linq;
    using Obtato.Seikyu.Converter.Seikyu16.Model;

    /// <summary>
    ///  基幹情報テーブル用のベースクラスです。
    /// </summary>
    /// <typeparam name="T">扱う型</typeparam>
    public class InfoTableDaoBase<T> : IDao<T>, IDao, IConnectionInfo where T : class
    {
        /// <summary>
        /// Built once from the constructor's con and tran arguments. Changing the Connection or
        /// Transaction properties later does not affect queries, which keep using this context,
        /// while writes use the new values.
        /// </summary>
        private readonly DataContext _context;

        public SqlCeConnection Connection { get; set; }

        public SqlCeTransaction Transaction { get; set; }

        [Dependency]
        public ILinqTableQueryProviderInterceptor<T> Provider { get; set; }

        [Dependency]
        public ICudCommands<T> CudCommands { get; set; }

        public bool SupressError { get; set; }

        public InfoTableDaoBase(SqlCeConnection con, SqlCeTransaction tran, bool supressError)
        {
            Connection = con;
            Transaction = tran;
            SupressError = supressError;
            _context = DataContextHelper.CreateDataContext(con, tran);
        }

        public System.Linq.IQueryable<T> GetQuery()
        {
            // The shared context and error flag are pushed into the injected provider on each
            // call, because property injection happens after the constructor.
            Provider.Context = _context;
            Provider.SupressError = SupressError;
            return new Query<T>(Provider);
        }

        public void Create(T model)
        {
            // The model is handed over as it is. Mapping it to SQL is left entirely to the
            // registered ICudCommands<T>.
            CudCommands.ExecuteInsert(
                model,
                Connection,
                Transaction);
        }

        public void Update(T model)
        {
            CudCommands.ExecuteUpdate(
                model,
                Connection,
                Transaction);
        }

        public void Delete(T model)
        {
            CudCommands.ExecuteDelete(
                model,
                Connection,
                Transaction);
        }
    }

    /// <summary>FormInfo の Dao です。</summary>
    public class FormInfoDao : InfoTableDaoBase<FormInfo>, IFormInfoDao
    {
        /// <summary>
        /// Adds nothing to the base class. It exists so the container can map IFormInfoDao to a DAO
        /// whose T is FormInfo.
        /// </summary>
        public FormInfoDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError)
            : base(con, tran, supressError)
        {
        }
    }

    /// <summary>FormHistoryInfo の Dao です。</summary>
    public class FormHistoryInfoDao : InfoTableDaoBase<FormHistoryInfo>, IFormHistoryInfoDao
    {
        public FormHistoryInfoDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError)
            : base(con, tran, supressError)
        {
        }
    }

    /// <summary>FormTemplateInfo の Dao です。</summary>
    public class FormTemplateInfoDao : InfoTableDaoBase<FormTemplateInfo>, IFormTemplateInfoDao
    {
        public FormTemplateInfoDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError)
            : base(con, tran, supressError)
        {
        }
    }

    /// <summary>LayoutTemplateInfo の Dao です。</summary>
    public class LayoutTemplateInfoDao : InfoTableDaoBase<LayoutTemplateInfo>, ILayoutTemplateInfoDao
    {
        public LayoutTemplateInfoDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError)
            : base(con, tran, supressError)
        {
        }
    }

    /// <summary>CustomerInfo の Dao です。</summary>
    public class CustomerInfoDao : InfoTableDaoBase<CustomerInfo>, ICustomerInfoDao
    {
        public CustomerInfoDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError)
            : base(con, tran, supressError)
        {
        }
    }

    /// <summary>ProductInfo の Dao です。</summary>
    public class ProductInfoDao : InfoTableDaoBase<ProductInfo>, IProductInfoDao
    {
        public ProductInfoDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError)
            : base(con, tran, supressError)
        {
        }
    }
    /// <summary>
    /// Same pattern for SeikyuVersion, and likewise below for TaxType, TaxRateType and TaxRate:
    /// only the type binding and the constructor pass-through.
    /// </summary>
    public class SeikyuVersionDao : InfoTableDaoBase<SeikyuVersion>, ISeikyuVersionDao
    {
        public SeikyuVersionDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError)
            : base(con, tran, supressError)
        {
        }
    }
    public class TaxTypeDao : InfoTableDaoBase<TaxType>, ITaxTypeDao
    {
        public TaxTypeDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError)
            : base(con, tran, supressError)
        {
        }
    }
    public class TaxRateTypeDao : InfoTableDaoBase<TaxRateType>, ITaxRateTypeDao
    {
        public TaxRateTypeDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError)
            : base(con, tran, supressError)
        {
        }
    }
    public class TaxRateDao : InfoTableDaoBase<TaxRate>, ITaxRateDao
    {
        public TaxRateDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError)
            : base(con, tran, supressError)
        {
        }
    }
}
