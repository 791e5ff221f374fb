/*
 * Describes every table in the data file and creates new files from that description. Tables
 * drives both the CREATE TABLE statements here and the column lists TableRowMapper uses, so a new
 * column must also exist as a property of its model before it can be read or written.
 * CreateDataBase and CreateConvertTemplate both go through CreateTables, which creates the file
 * and all tables and then runs a fill step, all in one transaction. CreateDataBase fills in the
 * starting rows, while CreateConvertTemplate writes only the tax types.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using Obtato.Seikyu.BizLogic.Data.DataSource.DaoImpl;
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.BizLogic.Data.DataSource
{
    /// <summary>
    /// 請求22形式のデータファイル (SQLite) のテーブルです。
    /// 帳票、得意先、商品、帳票テンプレート、レイアウトはシリアライズしたもの (…Storage) と一覧用の行 (…Info) に、
    /// 設定や入力候補の一覧は CommonStorage の決まった ID の行に、税区分・税率区分・画像・バージョンはそのままの列に保存します。
    /// </summary>
    public static class DataBaseSchema
    {
        /// <summary>
        /// 新しく作るデータのバージョン
        /// </summary>
        public const string DataVersion = "22.0.1";

        /// <summary>テーブル名と列 (名前と型)。列名はモデルのプロパティ名です。</summary>
        internal static readonly Dictionary<string, string[][]> Tables = new Dictionary<string, string[][]>
        {
            { "SeikyuVersion", new[] { C("ID", "GUID"), C("DataVersion", "NVARCHAR(20)") } },
            { "CommonStorage", StorageColumns() },
            { "CustomerStorage", StorageColumns() },
            { "ProductStorage", StorageColumns() },
            { "FormStorage", StorageColumns() },
            { "FormHistoryStorage", StorageColumns() },
            { "FormTemplateStorage", StorageColumns() },
            { "LayoutTemplateStorage", StorageColumns() },
            { "CustomerInfo", new[] { C("ID", "GUID"), C("CustomerCode", "NVARCHAR"), C("CustomerName", "NVARCHAR"), C("Memo", "NVARCHAR"), C("OrderNo", "INTEGER") } },
            { "ProductInfo", new[] { C("ID", "GUID"), C("ProductCode", "NVARCHAR"), C("ProductName", "NVARCHAR"), C("EachWithTax", "TEXT"), C("EachWithoutTax", "TEXT"), C("TaxTypeID", "GUID"), C("Memo", "NVARCHAR"), C("OrderNo", "INTEGER") } },
            { "FormInfo", new[] { C("ID", "GUID"), C("FormType", "INTEGER"), C("FormNo", "INTEGER"), C("FormDate", "DATETIME"), C("DateCreated", "DATETIME"), C("DateUpdated", "DATETIME"),
                C("CustomerName", "NVARCHAR"), C("CustomerContactPerson", "NVARCHAR"), C("LayoutName", "NVARCHAR"), C("Memo", "NVARCHAR"), C("ProductName", "NVARCHAR"), C("Printed", "BIT"), C("Paid", "BIT"),
                C("Total", "TEXT"), C("TotalWithoutTax", "TEXT"), C("ConsumptionTax", "TEXT"), C("GensenZeigaku", "TEXT"), C("ReductionUseFlag", "BIT") } },
            { "FormHistoryInfo", new[] { C("ID", "GUID"), C("FormID", "GUID"), C("FormType", "INTEGER"), C("FormNo", "INTEGER"), C("FormDate", "DATETIME"), C("CustomerName", "NVARCHAR"),
                C("Total", "TEXT"), C("DateUpdated", "DATETIME") } },
            { "FormTemplateInfo", new[] { C("ID", "GUID"), C("FormType", "INTEGER"), C("FormName", "NVARCHAR"), C("DateUpdated", "DATETIME"), C("Total", "TEXT") } },
            { "LayoutTemplateInfo", new[] { C("ID", "GUID"), C("LayoutName", "NVARCHAR"), C("FormType", "INTEGER"), C("ImageID", "GUID"), C("UsuallyUse", "BIT"), C("CanChange", "BIT"), C("Visibility", "BIT"), C("Deleted", "BIT"), C("OrderNo", "INTEGER"), C("LayoutModifiedDate", "DATETIME") } },
            { "Image", new[] { C("ID", "GUID"), C("Name", "NVARCHAR(256)"), C("ImageData", "BLOB"), C("UseType", "INTEGER"), C("Visible", "BIT") } },
            { "TaxType", new[] { C("ID", "GUID"), C("Name", "NVARCHAR"), C("OrderNo", "INTEGER"), C("CanChange", "BIT"), C("Deleted", "BIT") } },
            { "TaxRateType", new[] { C("ID", "GUID"), C("TaxRate", "TEXT"), C("OrderNo", "INTEGER"), C("Visibility", "BIT"), C("TaxTypeID", "GUID"), C("FromDate", "DATETIME"), C("ReductionType", "INTEGER") } },
        };

        /// <summary>
        /// Each column is a two-element array with the name at index 0 and the SQL type at index 1,
        /// which is how ColumnNames and CreateTables read it.
        /// </summary>
        private static string[] C(string name, string type)
        {
            return new[] { name, type };
        }

        /// <summary>
        /// Storage tables hold only the ID and the serialized model in Data; each call makes new
        /// arrays, so no two tables share an instance.
        /// </summary>
        private static string[][] StorageColumns()
        {
            return new[] { C("ID", "GUID"), C("Data", "BLOB") };
        }

        /// <summary>テーブルの列名</summary>
        internal static string[] ColumnNames(string table)
        {
            // Throws KeyNotFoundException for a table not in Tables; for Image it returns ID,
            // Name, ImageData, UseType and Visible, in that order.
            return Tables[table].Select(c => c[0]).ToArray();
        }

        /// <summary>
        /// 新しいデータのひな形 (Template.SD22) を作成します。既にあるファイルは上書きします。
        /// テーブルと、新しいデータが最初から持つ行 (バージョン、設定、統計、税区分、税率区分、帳票の種類ごとの標準レイアウト、既定のメニューが開くお気に入り検索) を書き込みます。
        /// </summary>
        /// <param name="dataSource">作成するデータファイルのパス</param>
        public static void CreateDataBase(string dataSource)
        {
            // Every write below uses the connection CreateTables opened, and is kept only when
            // that transaction commits after this lambda returns.
            CreateTables(dataSource, connection =>
            {
                // SeikyuVersion gets a single row, keyed by the fixed SystemID.SeikyuVersionID and
                // holding the DataVersion constant.
                Insert(connection, "SeikyuVersion", new SeikyuVersion { ID = SystemID.SeikyuVersionID, DataVersion = DataVersion });
                // Setting and Statics start as freshly constructed models, serialized into
                // CommonStorage under their fixed StorageID rows.
                InsertStorage(connection, StorageID.Setting, new Setting());
                InsertStorage(connection, StorageID.Statics, new Statics());
                // Tax types are written before the tax rate types, whose TaxTypeID values refer to
                // them.
                InsertTaxTypes(connection);
                foreach (var taxRateType in DefaultTaxRateTypes())
                {
                    Insert(connection, "TaxRateType", taxRateType);
                }
                // Layouts and favorites go through their DAOs rather than Insert; each DAO is
                // built on this connection with a null transaction and errors not suppressed.
                var layoutDao = new LayoutTemplateDao(connection, null, false);
                foreach (var layout in StandardLayouts.Create())
                {
                    layoutDao.Create(layout);
                }
                var favoriteDao = new FavoriteDao(connection, null, false);
                foreach (var favorite in SystemFavorites())
                {
                    favoriteDao.Create(favorite);
                }
            });
        }

        /// <summary>
        /// コンバートの書き込み先のひな形 (ConvertTemplate21.dat) を作成します。既にあるファイルは上書きします。
        /// テーブルと、古いデータから写さない税区分の行だけを書き込みます。
        /// </summary>
        /// <param name="dataSource">作成するデータファイルのパス</param>
        public static void CreateConvertTemplate(string dataSource)
        {
            // InsertTaxTypes matches Action<SQLiteConnection>, so it is passed directly as the
            // fill step.
            CreateTables(dataSource, InsertTaxTypes);
        }

        private static void CreateTables(string dataSource, Action<SQLiteConnection> fill)
        {
            // Creates an empty file, replacing any existing one, so that opening it with
            // FailIfMissing succeeds.
            SQLiteConnection.CreateFile(dataSource);
            var builder = DataBaseEngine.CreateConnectionStringBuilder(dataSource);
            using (var connection = new SQLiteConnection(builder.ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    foreach (var table in Tables)
                    {
                        // ID becomes NOT NULL PRIMARY KEY and every other column NULL, so the
                        // Image statement is CREATE TABLE [Image] ([ID] GUID NOT NULL PRIMARY KEY,
                        // [Name] NVARCHAR(256) NULL, [ImageData] BLOB NULL, [UseType] INTEGER
                        // NULL, [Visible] BIT NULL).
                        var columns = table.Value.Select(c => "[" + c[0] + "] " + c[1] + (c[0] == "ID" ? " NOT NULL PRIMARY KEY" : " NULL"));
                        using (var command = new SQLiteCommand(string.Format("CREATE TABLE [{0}] ({1})", table.Key, string.Join(", ", columns)), connection, transaction))
                        {
                            command.ExecuteNonQuery();
                        }
                    }
                    // If fill throws, Commit is skipped and the transaction is disposed, so no
                    // tables or rows are kept, but the empty file from CreateFile remains.
                    fill(connection);
                    transaction.Commit();
                }
            }
        }

        private static void InsertTaxTypes(SQLiteConnection connection)
        {
            // The three tax types get fixed TaxID keys and OrderNo 1 to 3; these are the only rows
            // CreateConvertTemplate writes.
            Insert(connection, "TaxType", new TaxType { ID = TaxID.TaxTypeKazei, Name = "課税", OrderNo = 1, CanChange = true, Deleted = false });
            Insert(connection, "TaxType", new TaxType { ID = TaxID.TaxTypeKeigen, Name = "課税(軽)", OrderNo = 2, CanChange = true, Deleted = false });
            Insert(connection, "TaxType", new TaxType { ID = TaxID.TaxTypeHikazei, Name = "非課税", OrderNo = 3, CanChange = true, Deleted = false });
        }

        private static IEnumerable<TaxRateType> DefaultTaxRateTypes()
        {
            // OrderNo does not follow the yield order: 10% is 1, reduced 8% is 2, 8% is 3, 5% is 4
            // and non-taxable is 5. Only the reduced 8% row uses ReductionType 1 and
            // TaxTypeKeigen.
            yield return new TaxRateType { ID = TaxID.TaxRateTypeHikazei, TaxRate = 0, OrderNo = 5, Visibility = true, TaxTypeID = TaxID.TaxTypeHikazei, FromDate = new DateTime(1900, 1, 1), ReductionType = 0 };
            yield return new TaxRateType { ID = TaxID.TaxRateTypeKazei5, TaxRate = 5, OrderNo = 4, Visibility = true, TaxTypeID = TaxID.TaxTypeKazei, FromDate = new DateTime(1997, 4, 1), ReductionType = 0 };
            yield return new TaxRateType { ID = TaxID.TaxRateTypeKazei8, TaxRate = 8, OrderNo = 3, Visibility = true, TaxTypeID = TaxID.TaxTypeKazei, FromDate = new DateTime(2014, 4, 1), ReductionType = 0 };
            yield return new TaxRateType { ID = TaxID.TaxRateTypeKazei10, TaxRate = 10, OrderNo = 1, Visibility = true, TaxTypeID = TaxID.TaxTypeKazei, FromDate = new DateTime(2019, 10, 1), ReductionType = 0 };
            yield return new TaxRateType { ID = TaxID.TaxRateTypeKeigen8, TaxRate = 8, OrderNo = 2, Visibility = true, TaxTypeID = TaxID.TaxTypeKeigen, FromDate = new DateTime(2019, 10, 1), ReductionType = 1 };
        }

        /// <summary>
        /// 既定のメニューの「…の一覧」が開くお気に入り検索 (帳票の種類ごとに一つ)。
        /// 利用者が保存したものではないので、お気に入り検索の一覧には出しません。
        /// </summary>
        private static IEnumerable<Favorite> SystemFavorites()
        {
            // Each favorite is keyed by a fixed SystemID and filters on a single FormType.
            yield return new Favorite { ID = SystemID.FavoriteIDViewQuote, FavoriteName = "見積書の一覧", FormTypeCriteria = FormType.Quote };
            yield return new Favorite { ID = SystemID.FavoriteIDViewDeliveryInvoice, FavoriteName = "納品書・請求書の一覧", FormTypeCriteria = FormType.DeliveryInvoice };
            yield return new Favorite { ID = SystemID.FavoriteIDViewReciept, FavoriteName = "領収証の一覧", FormTypeCriteria = FormType.Receipt };
        }

        private static void Insert<T>(SQLiteConnection connection, string table, T row)
        {
            // Rows go through TableRowMapper, so each model needs properties named after its
            // table's columns.
            TableRowMapper.Insert(table, row, connection, null);
        }

        private static void InsertStorage<T>(SQLiteConnection connection, Guid id, T model)
        {
            // All common models share CommonStorage and are told apart only by the fixed StorageID
            // they are inserted under.
            StorageCommands.Insert("CommonStorage", id, Storage.Serialize(model), connection, null);
        }
    }
}
