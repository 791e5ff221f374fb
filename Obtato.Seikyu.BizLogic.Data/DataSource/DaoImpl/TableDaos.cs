/*
 * Declares one data access class per table whose columns map straight to model properties. Each
 * class binds a model type to its DAO interface and hands TableDaoBase the connection, the
 * transaction, the error flag and a table name. Every table name string is a key of
 * DataBaseSchema.Tables, whose column names match the model's properties, so the string must match
 * one of those keys exactly. All the classes follow the same pattern, so adding a table means
 * adding a class here, an interface in IDao.cs and an entry in Tables together.
 */
using System.Data.SQLite;
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.BizLogic.Data.DataSource.DaoImpl
{
    /// <summary>
    /// CustomerInfo is the list row for a customer; the schema summary keeps the serialized
    /// customer separately in CustomerStorage.
    /// </summary>
    public class CustomerInfoDao : TableDaoBase<CustomerInfo>, ICustomerInfoDao
    {
        public CustomerInfoDao(SQLiteConnection con, SQLiteTransaction tran, bool supressError)
            : base(con, tran, supressError, "CustomerInfo") { }
    }

    public class ProductInfoDao : TableDaoBase<ProductInfo>, IProductInfoDao
    {
        public ProductInfoDao(SQLiteConnection con, SQLiteTransaction tran, bool supressError)
            : base(con, tran, supressError, "ProductInfo") { }
    }

    public class FormInfoDao : TableDaoBase<FormInfo>, IFormInfoDao
    {
        public FormInfoDao(SQLiteConnection con, SQLiteTransaction tran, bool supressError)
            : base(con, tran, supressError, "FormInfo") { }
    }

    public class FormHistoryInfoDao : TableDaoBase<FormHistoryInfo>, IFormHistoryInfoDao
    {
        public FormHistoryInfoDao(SQLiteConnection con, SQLiteTransaction tran, bool supressError)
            : base(con, tran, supressError, "FormHistoryInfo") { }
    }

    public class FormTemplateInfoDao : TableDaoBase<FormTemplateInfo>, IFormTemplateInfoDao
    {
        public FormTemplateInfoDao(SQLiteConnection con, SQLiteTransaction tran, bool supressError)
            : base(con, tran, supressError, "FormTemplateInfo") { }
    }

    public class LayoutTemplateInfoDao : TableDaoBase<LayoutTemplateInfo>, ILayoutTemplateInfoDao
    {
        public LayoutTemplateInfoDao(SQLiteConnection con, SQLiteTransaction tran, bool supressError)
            : base(con, tran, supressError, "LayoutTemplateInfo") { }
    }

    /// <summary>
    /// Image is saved straight into its own columns, with ImageData as a BLOB, so it has no
    /// matching Storage table.
    /// </summary>
    public class ImageDao : TableDaoBase<Image>, IImageDao
    {
        public ImageDao(SQLiteConnection con, SQLiteTransaction tran, bool supressError)
            : base(con, tran, supressError, "Image") { }
    }

    public class SeikyuVersionDao : TableDaoBase<SeikyuVersion>, ISeikyuVersionDao
    {
        public SeikyuVersionDao(SQLiteConnection con, SQLiteTransaction tran, bool supressError)
            : base(con, tran, supressError, "SeikyuVersion") { }
    }

    public class TaxRateTypeDao : TableDaoBase<TaxRateType>, ITaxRateTypeDao
    {
        public TaxRateTypeDao(SQLiteConnection con, SQLiteTransaction tran, bool supressError)
            : base(con, tran, supressError, "TaxRateType") { }
    }

    public class TaxTypeDao : TableDaoBase<TaxType>, ITaxTypeDao
    {
        public TaxTypeDao(SQLiteConnection con, SQLiteTransaction tran, bool supressError)
            : base(con, tran, supressError, "TaxType") { }
    }
}
