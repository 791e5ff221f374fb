/*
 * Six DAOs, one per entity kind, each pairing a storage table of serialized models with an info
 * table keyed by the same ID. The shared logic is in EntityStorageDaoBase. Each class here
 * supplies the storage command set through a named Unity dependency, plus the cache and the
 * info-table commands. It also defines how a model becomes a Storage row and how its info row is
 * inserted, updated and deleted. Each info row is built fresh with only the model's ID set, so any
 * other writable info columns take the values of a newly created info object.
 */
using System.Data.SqlServerCe;
using Unity;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.Cache;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.DaoImpl.DbCommands;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.DaoImpl.Models;
using Obtato.Seikyu.Converter.Seikyu20.Model;

namespace Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.DaoImpl
{
    /// <summary>
    /// お客様の DAO (CustomerStorage と CustomerInfo)
    /// </summary>
    public class CustomerDao : EntityStorageDaoBase<Customer>, ICustomerDao
    {
        /// <summary>
        /// The connection, transaction and error flag are passed to the base class unchanged.
        /// </summary>
        public CustomerDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError)
            : base(con, tran, supressError) { }

        /// <summary>
        /// The name is CustomerCommands.Table, so Unity injects the IStorageCrudCommands registered
        /// under "CustomerStorage"; the other DAOs follow this pattern with their own table
        /// constant.
        /// </summary>
        [Dependency(CustomerCommands.Table)]
        public override IStorageCrudCommands CudCommands { get; set; }

        /// <summary>
        /// An unnamed dependency, so the default cache registration is used; only LayoutTemplateDao
        /// asks for a named cache.
        /// </summary>
        [Dependency]
        public override IKeyValueDataCache Cache { get; set; }

        /// <summary>
        /// Resolved by its closed generic type; when the implementation is
        /// InfoTableCommands&lt;CustomerInfo&gt;, the table and columns come from CustomerInfo's
        /// attributes.
        /// </summary>
        [Dependency]
        public ICudCommands<CustomerInfo> InfoCommands { get; set; }

        protected override Storage CreateStorage(Customer model)
        {
            // The storage row takes the model's ID, which is what ties it to the info row written
            // below.
            return Storage.CreateStorage(model.ID, model);
        }

        protected override void ExecuteInsertInfoTable(SqlCeConnection con, SqlCeTransaction tran, Customer model)
        {
            // Only ID is set; InfoTableCommands writes every non-generated column, so the others
            // carry a new CustomerInfo's values.
            InfoCommands.ExecuteInsert(new CustomerInfo { ID = model.ID }, con, tran);
        }

        protected override void ExecuteUpdateInfoTable(SqlCeConnection con, SqlCeTransaction tran, Customer model)
        {
            // With InfoTableCommands the row is matched on its key columns, and every writable
            // column is overwritten from a new object that holds only the ID.
            InfoCommands.ExecuteUpdate(new CustomerInfo { ID = model.ID }, con, tran);
        }

        protected override void ExecuteDeleteInfoTable(SqlCeConnection con, SqlCeTransaction tran, Customer model)
        {
            // Delete binds only key columns, so the ID alone is enough to find the row.
            InfoCommands.ExecuteDelete(new CustomerInfo { ID = model.ID }, con, tran);
        }
    }

    /// <summary>
    /// 品目の DAO (ProductStorage と ProductInfo)
    /// </summary>
    public class ProductDao : EntityStorageDaoBase<Product>, IProductDao
    {
        public ProductDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError)
            : base(con, tran, supressError) { }

        /// <summary>
        /// Resolves the command set named "ProductStorage", so products are stored in that table.
        /// </summary>
        [Dependency(ProductCommands.Table)]
        public override IStorageCrudCommands CudCommands { get; set; }

        [Dependency]
        public override IKeyValueDataCache Cache { get; set; }

        [Dependency]
        public ICudCommands<ProductInfo> InfoCommands { get; set; }

        protected override Storage CreateStorage(Product model)
        {
            return Storage.CreateStorage(model.ID, model);
        }

        protected override void ExecuteInsertInfoTable(SqlCeConnection con, SqlCeTransaction tran, Product model)
        {
            // Writes a ProductInfo carrying only the product's ID, following the same pattern as
            // CustomerDao.
            InfoCommands.ExecuteInsert(new ProductInfo { ID = model.ID }, con, tran);
        }

        protected override void ExecuteUpdateInfoTable(SqlCeConnection con, SqlCeTransaction tran, Product model)
        {
            InfoCommands.ExecuteUpdate(new ProductInfo { ID = model.ID }, con, tran);
        }

        protected override void ExecuteDeleteInfoTable(SqlCeConnection con, SqlCeTransaction tran, Product model)
        {
            InfoCommands.ExecuteDelete(new ProductInfo { ID = model.ID }, con, tran);
        }
    }

    /// <summary>
    /// 帳票の DAO (FormStorage と FormInfo)
    /// </summary>
    public class FormDao : EntityStorageDaoBase<FormBase>, IFormDao
    {
        public FormDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError)
            : base(con, tran, supressError) { }

        /// <summary>
        /// FormDao and FormTemplateDao both store FormBase models; which table a form lands in
        /// depends only on which DAO is used.
        /// </summary>
        [Dependency(FormCommands.Table)]
        public override IStorageCrudCommands CudCommands { get; set; }

        [Dependency]
        public override IKeyValueDataCache Cache { get; set; }

        [Dependency]
        public ICudCommands<FormInfo> InfoCommands { get; set; }

        protected override Storage CreateStorage(FormBase model)
        {
            return Storage.CreateStorage(model.ID, model);
        }

        protected override void ExecuteInsertInfoTable(SqlCeConnection con, SqlCeTransaction tran, FormBase model)
        {
            InfoCommands.ExecuteInsert(new FormInfo { ID = model.ID }, con, tran);
        }

        protected override void ExecuteUpdateInfoTable(SqlCeConnection con, SqlCeTransaction tran, FormBase model)
        {
            InfoCommands.ExecuteUpdate(new FormInfo { ID = model.ID }, con, tran);
        }

        protected override void ExecuteDeleteInfoTable(SqlCeConnection con, SqlCeTransaction tran, FormBase model)
        {
            InfoCommands.ExecuteDelete(new FormInfo { ID = model.ID }, con, tran);
        }
    }

    /// <summary>
    /// 帳票履歴の DAO (FormHistoryStorage と FormHistoryInfo)
    /// </summary>
    public class FormHistoryDao : EntityStorageDaoBase<FormHistory>, IFormHistoryDao
    {
        public FormHistoryDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError)
            : base(con, tran, supressError) { }

        /// <summary>
        /// Resolves the command set named "FormHistoryStorage".
        /// </summary>
        [Dependency(FormHistoryCommands.Table)]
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
            // The history info row shares its ID with the FormHistory storage row written by the
            // base class.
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

    /// <summary>
    /// 帳票雛型の DAO (FormTemplateStorage と FormTemplateInfo)
    /// </summary>
    public class FormTemplateDao : EntityStorageDaoBase<FormBase>, IFormTemplateDao
    {
        public FormTemplateDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError)
            : base(con, tran, supressError) { }

        /// <summary>
        /// Same model type as FormDao, but the "FormTemplateStorage" command set keeps templates in
        /// their own table.
        /// </summary>
        [Dependency(FormTemplateCommands.Table)]
        public override IStorageCrudCommands CudCommands { get; set; }

        [Dependency]
        public override IKeyValueDataCache Cache { get; set; }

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

    /// <summary>
    /// 帳票テンプレート (レイアウト) の DAO (LayoutTemplateStorage と LayoutTemplateInfo)。
    /// 読み込んだレイアウトは LayoutTemplateCache に保持します。
    /// </summary>
    public class LayoutTemplateDao : EntityStorageDaoBase<LayoutBase>, ILayoutTemplateDao
    {
        public LayoutTemplateDao(SqlCeConnection con, SqlCeTransaction tran, bool supressError)
            : base(con, tran, supressError) { }

        [Dependency(LayoutTemplateCommands.Table)]
        public override IStorageCrudCommands CudCommands { get; set; }

        /// <summary>
        /// A named dependency: layouts go to the cache registered as "LayoutTemplateCache" rather
        /// than the default registration the other DAOs use.
        /// </summary>
        [Dependency("LayoutTemplateCache")]
        public override IKeyValueDataCache Cache { get; set; }

        [Dependency]
        public ICudCommands<LayoutTemplateInfo> InfoCommands { get; set; }

        protected override Storage CreateStorage(LayoutBase model)
        {
            // The layout's ID becomes the storage row ID and, below, the info row ID.
            return Storage.CreateStorage(model.ID, model);
        }

        protected override void ExecuteInsertInfoTable(SqlCeConnection con, SqlCeTransaction tran, LayoutBase model)
        {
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
