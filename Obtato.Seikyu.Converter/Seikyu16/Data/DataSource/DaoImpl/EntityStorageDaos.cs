/*
 * Daos for entities stored one per row: customers, products, forms, form history, form templates
 * and layout templates. Each Dao serializes its model into a Storage keyed by the model's ID.
 * Through three hooks it also keeps a matching row with the same ID in an info table. Unity fills
 * the properties marked with Dependency: the storage commands come from the registration named
 * after the Dao type, the cache from the default registration except for layouts, and the info
 * commands by their generic type. These properties stay null until the container has built the
 * Dao.
 */
namespace Obtato.Seikyu.Converter.Seikyu16.Data.DataSource.DaoImpl
{
    using System.Data.SqlServerCe;
    using System.Linq;
    using Unity;
    using Obtato.Seikyu.Converter.Seikyu16.Data.DataSource.Cache;
    using Obtato.Seikyu.Converter.Seikyu16.Data.DataSource.DaoImpl.DbCommands;
    using Obtato.Seikyu.Converter.Seikyu16.Data.DataSource.DaoImpl.Models;
    using Obtato.Seikyu.Converter.Seikyu16.Model;

    // エンティティのストレージ Dao。ストレージ操作コマンドは Dao の型の完全名で登録されたものを使う
    // (BizLogicDataDIInitializer.RegisterCommand)。

    /// <summary>得意先の Dao です。</summary>
    public class CustomerDao : EntityStorageDaoBase<Customer>, ICustomerDao, IDao
    {
        /// <summary>
        /// The connection, transaction and error flag go to the base class. Unity sets the injected
        /// properties after the constructor has run.
        /// </summary>
        public CustomerDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError)
            : base(con, tran, supressError)
        {
        }

        /// <summary>
        /// The name must equal the one the commands were registered under. If no registration has
        /// that name, Unity cannot resolve the interface and building the Dao fails.
        /// </summary>
        [Dependency("Obtato.Seikyu.Converter.Seikyu16.Data.DataSource.DaoImpl.CustomerDao")]
        public override IStorageCrudCommands CudCommands { get; set; }

        /// <summary>
        /// Resolved from the unnamed IKeyValueDataCache registration; whether other Daos share this
        /// instance depends on how it was registered.
        /// </summary>
        [Dependency]
        public override IKeyValueDataCache Cache { get; set; }

        /// <summary>
        /// Resolved by the type ICudCommands&lt;CustomerInfo&gt;, which CustomerInfoCommands
        /// implements.
        /// </summary>
        [Dependency]
        public ICudCommands<CustomerInfo> InfoCommands { get; set; }

        protected override Storage CreateStorage(Customer model)
        {
            // The model's ID becomes the row ID, so the storage row and the info row share one
            // key.
            return Storage.CreateStorage(model.ID, model);
        }

        protected override void ExecuteInsertInfoTable(SqlCeConnection con, SqlCeTransaction tran, Customer model)
        {
            // The info row is built from the ID alone, and any other CustomerInfo properties keep
            // their defaults. With CustomerInfoCommands, which lists no columns, the insert writes
            // only the ID.
            InfoCommands.ExecuteInsert(new CustomerInfo { ID = model.ID }, con, tran);
        }

        protected override void ExecuteUpdateInfoTable(SqlCeConnection con, SqlCeTransaction tran, Customer model)
        {
            // The returned row count is discarded, so an update that matches no row, or one that
            // returns 0 because there are no columns, passes silently.
            InfoCommands.ExecuteUpdate(new CustomerInfo { ID = model.ID }, con, tran);
        }

        protected override void ExecuteDeleteInfoTable(SqlCeConnection con, SqlCeTransaction tran, Customer model)
        {
            // Only the ID is needed to remove the info row; the storage row is not touched by this
            // hook.
            InfoCommands.ExecuteDelete(new CustomerInfo { ID = model.ID }, con, tran);
        }
    }

    /// <summary>商品の Dao です。</summary>
    public class ProductDao : EntityStorageDaoBase<Product>, IProductDao, IDao
    {
        public ProductDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError)
            : base(con, tran, supressError)
        {
        }

        /// <summary>
        /// Resolved by the product Dao's own type name, so products get their own storage commands
        /// even though the property type is the same as in the other Daos.
        /// </summary>
        [Dependency("Obtato.Seikyu.Converter.Seikyu16.Data.DataSource.DaoImpl.ProductDao")]
        public override IStorageCrudCommands CudCommands { get; set; }

        [Dependency]
        public override IKeyValueDataCache Cache { get; set; }

        [Dependency]
        public ICudCommands<ProductInfo> InfoCommands { get; set; }

        protected override Storage CreateStorage(Product model)
        {
            return Storage.CreateStorage(model.ID, model);
        }

        /// <summary>
        /// One place builds the ProductInfo for all three hooks, so only the ID ever reaches the
        /// info table.
        /// </summary>
        private static ProductInfo ToInfo(Product model)
        {
            return new ProductInfo { ID = model.ID };
        }

        protected override void ExecuteInsertInfoTable(SqlCeConnection con, SqlCeTransaction tran, Product model)
        {
            InfoCommands.ExecuteInsert(ToInfo(model), con, tran);
        }

        protected override void ExecuteUpdateInfoTable(SqlCeConnection con, SqlCeTransaction tran, Product model)
        {
            InfoCommands.ExecuteUpdate(ToInfo(model), con, tran);
        }

        protected override void ExecuteDeleteInfoTable(SqlCeConnection con, SqlCeTransaction tran, Product model)
        {
            InfoCommands.ExecuteDelete(ToInfo(model), con, tran);
        }
    }

    /// <summary>帳票の Dao です。</summary>
    public class FormDao : EntityStorageDaoBase<FormBase>, IFormDao, IDao
    {
        public FormDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError)
            : base(con, tran, supressError)
        {
        }

        /// <summary>
        /// FormDao and FormTemplateDao both handle FormBase models. Only these named commands and
        /// the info command type decide which storage table and info table a form goes to.
        /// </summary>
        [Dependency("Obtato.Seikyu.Converter.Seikyu16.Data.DataSource.DaoImpl.FormDao")]
        public override IStorageCrudCommands CudCommands { get; set; }

        [Dependency]
        public override IKeyValueDataCache Cache { get; set; }

        [Dependency]
        public ICudCommands<FormInfo> InfoCommands { get; set; }

        protected override Storage CreateStorage(FormBase model)
        {
            return Storage.CreateStorage(model.ID, model);
        }

        private static FormInfo ToInfo(FormBase model)
        {
            // Any FormBase subtype maps to the same FormInfo, carrying nothing but the ID.
            return new FormInfo { ID = model.ID };
        }

        protected override void ExecuteInsertInfoTable(SqlCeConnection con, SqlCeTransaction tran, FormBase model)
        {
            InfoCommands.ExecuteInsert(ToInfo(model), con, tran);
        }

        protected override void ExecuteUpdateInfoTable(SqlCeConnection con, SqlCeTransaction tran, FormBase model)
        {
            InfoCommands.ExecuteUpdate(ToInfo(model), con, tran);
        }

        protected override void ExecuteDeleteInfoTable(SqlCeConnection con, SqlCeTransaction tran, FormBase model)
        {
            InfoCommands.ExecuteDelete(ToInfo(model), con, tran);
        }
    }

    /// <summary>帳票履歴の Dao です。</summary>
    public class FormHistoryDao : EntityStorageDaoBase<FormHistory>, IFormHistoryDao, IDao
    {
        public FormHistoryDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError)
            : base(con, tran, supressError)
        {
        }

        /// <summary>
        /// Registered under the FormHistoryDao type name, so it is kept apart from the commands
        /// FormDao uses.
        /// </summary>
        [Dependency("Obtato.Seikyu.Converter.Seikyu16.Data.DataSource.DaoImpl.FormHistoryDao")]
        public override IStorageCrudCommands CudCommands { get; set; }

        [Dependency]
        public override IKeyValueDataCache Cache { get; set; }

        [Dependency]
        public ICudCommands<FormHistoryInfo> InfoCommands { get; set; }

        protected override Storage CreateStorage(FormHistory model)
        {
            return Storage.CreateStorage(model.ID, model);
        }

        protected override void ExecuteInsertInfoTable(SqlCeConnection con, SqlCeTransaction tran, FormHistory model)
        {
            InfoCommands.ExecuteInsert(new FormHistoryInfo { ID = model.ID }, con, tran);
        }

        protected override void ExecuteUpdateInfoTable(SqlCeConnection con, SqlCeTransaction tran, FormHistory model)
        {
            InfoCommands.ExecuteUpdate(new FormHistoryInfo { ID = model.ID }, con, tran);
        }

        protected override void ExecuteDeleteInfoTable(SqlCeConnection con, SqlCeTransaction tran, FormHistory model)
        {
            InfoCommands.ExecuteDelete(new FormHistoryInfo { ID = model.ID }, con, tran);
        }
    }

    /// <summary>帳票テンプレートの Dao です。</summary>
    public class FormTemplateDao : EntityStorageDaoBase<FormBase>, IFormTemplateDao, IDao
    {
        public FormTemplateDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError)
            : base(con, tran, supressError)
        {
        }

        [Dependency("Obtato.Seikyu.Converter.Seikyu16.Data.DataSource.DaoImpl.FormTemplateDao")]
        public override IStorageCrudCommands CudCommands { get; set; }

        [Dependency]
        public override IKeyValueDataCache Cache { get; set; }

        /// <summary>
        /// ICudCommands&lt;FormTemplateInfo&gt; is a different type from FormDao's
        /// ICudCommands&lt;FormInfo&gt;, so templates are indexed in their own info table.
        /// </summary>
        [Dependency]
        public ICudCommands<FormTemplateInfo> InfoCommands { get; set; }

        protected override Storage CreateStorage(FormBase model)
        {
            return Storage.CreateStorage(model.ID, model);
        }

        protected override void ExecuteInsertInfoTable(SqlCeConnection con, SqlCeTransaction tran, FormBase model)
        {
            InfoCommands.ExecuteInsert(new FormTemplateInfo { ID = model.ID }, con, tran);
        }

        protected override void ExecuteUpdateInfoTable(SqlCeConnection con, SqlCeTransaction tran, FormBase model)
        {
            InfoCommands.ExecuteUpdate(new FormTemplateInfo { ID = model.ID }, con, tran);
        }

        protected override void ExecuteDeleteInfoTable(SqlCeConnection con, SqlCeTransaction tran, FormBase model)
        {
            InfoCommands.ExecuteDelete(new FormTemplateInfo { ID = model.ID }, con, tran);
        }
    }

    /// <summary>レイアウトテンプレートの Dao です。読み込んだレイアウトは LayoutTemplateCache に保持します。</summary>
    public class LayoutTemplateDao : EntityStorageDaoBase<LayoutBase>, ILayoutTemplateDao, IDao
    {
        public LayoutTemplateDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError)
            : base(con, tran, supressError)
        {
        }

        [Dependency("Obtato.Seikyu.Converter.Seikyu16.Data.DataSource.DaoImpl.LayoutTemplateDao")]
        public override IStorageCrudCommands CudCommands { get; set; }

        /// <summary>
        /// Layouts use the cache registered as LayoutTemplateCache instead of the unnamed one, so
        /// layout models are held apart from what the default cache holds.
        /// </summary>
        [Dependency("LayoutTemplateCache")]
        public override IKeyValueDataCache Cache { get; set; }

        [Dependency]
        public ICudCommands<LayoutTemplateInfo> InfoCommands { get; set; }

        protected override Storage CreateStorage(LayoutBase model)
        {
            return Storage.CreateStorage(model.ID, model);
        }

        protected override void ExecuteInsertInfoTable(SqlCeConnection con, SqlCeTransaction tran, LayoutBase model)
        {
            // Only the ID is sent, and OrderNo is left for the database to assign.
            // LayoutTemplateInfoCommands lists no columns, so the matching update returns 0.
            InfoCommands.ExecuteInsert(new LayoutTemplateInfo { ID = model.ID }, con, tran);
        }

        protected override void ExecuteUpdateInfoTable(SqlCeConnection con, SqlCeTransaction tran, LayoutBase model)
        {
            InfoCommands.ExecuteUpdate(new LayoutTemplateInfo { ID = model.ID }, con, tran);
        }

        protected override void ExecuteDeleteInfoTable(SqlCeConnection con, SqlCeTransaction tran, LayoutBase model)
        {
            InfoCommands.ExecuteDelete(new LayoutTemplateInfo { ID = model.ID }, con, tran);
        }
    }
}
