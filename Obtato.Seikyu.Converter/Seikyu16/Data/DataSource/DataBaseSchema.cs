/*
 * Builds an empty data file in the 16 format. The file is created at the given path, every table
 * in CreateTableTexts is created in order, and one SeikyuVersion row records the data version. The
 * same table set serves versions 15.0.1 through 16.0.1, so only the version string changes between
 * them. Nothing runs in a transaction, so a failing statement leaves the tables created before it
 * in the file.
 */
using System;
using System.Data.SQLite;
using System.Data.SqlServerCe;

namespace Obtato.Seikyu.Converter.Seikyu16.Data.DataSource
{
    /// <summary>
    /// 請求15.0.1 ～ 16.0.1 形式 (15 と 16 はテーブルが同じ) の空のデータファイルを作成します
    /// (コンバート用のテンプレート ConvertTemplate16.dat も同じ形式です)。
    /// テーブルはこのデータアクセス層と DataConvert の変換処理 (To151 ～ To19) が読み書きするものです。
    /// </summary>
    public static class DataBaseSchema
    {
        /// <summary>
        /// 空のデータファイルのデータのバージョン
        /// </summary>
        public const string DataVersion = "16.0.1";

        /// <summary>
        /// バージョンの行の ID
        /// </summary>
        private static readonly Guid SeikyuVersionID = new Guid("18613474-a860-494d-b417-473efa22da58");

        /// <summary>
        /// The Storage tables match the Storage model: an ID key and a nullable binary Data column
        /// holding a serialized model. The Info tables hold only an ID, plus OrderNo for layout
        /// templates. Image and the three tax tables keep their values in plain columns. Statements
        /// run in this array order.
        /// </summary>
        private static readonly string[] CreateTableTexts =
        {
            "CREATE TABLE [SeikyuVersion] ([ID] uniqueidentifier NOT NULL PRIMARY KEY, [DataVersion] nvarchar(20) NOT NULL)",
            "CREATE TABLE [CommonStorage] ([ID] uniqueidentifier NOT NULL PRIMARY KEY, [Data] image NULL)",
            "CREATE TABLE [CustomerStorage] ([ID] uniqueidentifier NOT NULL PRIMARY KEY, [Data] image NULL)",
            "CREATE TABLE [ProductStorage] ([ID] uniqueidentifier NOT NULL PRIMARY KEY, [Data] image NULL)",
            "CREATE TABLE [FormStorage] ([ID] uniqueidentifier NOT NULL PRIMARY KEY, [Data] image NULL)",
            "CREATE TABLE [FormHistoryStorage] ([ID] uniqueidentifier NOT NULL PRIMARY KEY, [Data] image NULL)",
            "CREATE TABLE [FormTemplateStorage] ([ID] uniqueidentifier NOT NULL PRIMARY KEY, [Data] image NULL)",
            "CREATE TABLE [LayoutTemplateStorage] ([ID] uniqueidentifier NOT NULL PRIMARY KEY, [Data] image NULL)",
            "CREATE TABLE [CustomerInfo] ([ID] uniqueidentifier NOT NULL PRIMARY KEY)",
            "CREATE TABLE [ProductInfo] ([ID] uniqueidentifier NOT NULL PRIMARY KEY)",
            "CREATE TABLE [FormInfo] ([ID] uniqueidentifier NOT NULL PRIMARY KEY)",
            "CREATE TABLE [FormHistoryInfo] ([ID] uniqueidentifier NOT NULL PRIMARY KEY)",
            "CREATE TABLE [FormTemplateInfo] ([ID] uniqueidentifier NOT NULL PRIMARY KEY)",
            "CREATE TABLE [LayoutTemplateInfo] ([ID] uniqueidentifier NOT NULL PRIMARY KEY, [OrderNo] int NULL)",
            "CREATE TABLE [Image] ([ID] uniqueidentifier NOT NULL PRIMARY KEY, [Name] nvarchar(256) NULL, [ImageData] image NULL)",
            "CREATE TABLE [TaxType] ([ID] uniqueidentifier NOT NULL PRIMARY KEY, [Name] nvarchar(100) NULL, [OrderNo] int NULL, [CanChange] bit NULL, [Deleted] bit NULL)",
            "CREATE TABLE [TaxRateType] ([ID] uniqueidentifier NOT NULL PRIMARY KEY, [TaxRate] numeric(6,3) NULL, [OrderNo] int NULL, [CanChange] bit NULL, [Deleted] bit NULL)",
            "CREATE TABLE [TaxRate] ([ID] uniqueidentifier NOT NULL PRIMARY KEY, [TaxTypeID] uniqueidentifier NULL, [TaxRateTypeID] uniqueidentifier NULL, [FromDate] datetime NULL, [Deleted] bit NULL)",
        };

        /// <summary>
        /// 空のデータファイルを作成します。既にあるファイルは上書きします。
        /// </summary>
        /// <param name="dataSource">作成するデータファイルのパス</param>
        /// <param name="dataVersion">データのバージョン ("15.0.1"、"15.1.1"、"16.0.1")</param>
        public static void CreateDataBase(string dataSource, string dataVersion = DataVersion)
        {
            // Creates the file at dataSource first; the connection below then opens that path with
            // the same settings that DataBaseEngine uses.
            SQLiteConnection.CreateFile(dataSource);
            using (var connection = new SqlCeConnection(DataBaseEngine.CreateConnectionStringBuilder(dataSource).ConnectionString))
            {
                connection.Open();
                foreach (var text in CreateTableTexts)
                {
                    using (var command = new SqlCeCommand(text, connection))
                    {
                        command.ExecuteNonQuery();
                    }
                }
                // Parameters carry the fixed SeikyuVersionID and the version string. For example,
                // CreateDataBase(path) stores "16.0.1", while CreateDataBase(path, "15.0.1")
                // stores "15.0.1" over an identical table set. The default argument must be a
                // constant, which is why DataVersion is a const.
                using (var command = new SqlCeCommand("INSERT INTO [SeikyuVersion] ([ID], [DataVersion]) VALUES (@ID, @DataVersion)", connection))
                {
                    command.Parameters.AddWithValue("@ID", SeikyuVersionID);
                    command.Parameters.AddWithValue("@DataVersion", dataVersion);
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
