/*
 * Builds an empty data file at a given path. The file is created, each statement in
 * CreateTableTexts runs in order on one SqlCe connection, and a single SeikyuVersion row records
 * DataVersion. Connection settings come from DataBaseEngine.CreateConnectionStringBuilder, so the
 * new file is opened the same way the rest of the data layer opens it.
 */
using System.Data.SQLite;
using System.Data.SqlServerCe;

namespace Obtato.Seikyu.Converter.Seikyu20.Data.DataSource
{
    /// <summary>
    /// 請求20形式の空のデータファイルを作成します (本来は製品のテンプレートファイルを複写していたもの)。
    /// テーブルはこのデータアクセス層と DataConvert の変換処理が読み書きするものです。
    /// </summary>
    public static class DataBaseSchema
    {
        /// <summary>
        /// 空のデータファイルのデータのバージョン
        /// </summary>
        public const string DataVersion = "20.0.1";

        /// <summary>
        /// Each entry runs as its own command. The Storage tables pair an ID with an image column
        /// for the data, and the Info tables hold only an ID, except LayoutTemplateInfo, whose
        /// OrderNo identity starts at 1 and rises by 1 per insert. TaxRate numeric(6,3) keeps three
        /// decimals, so the largest value it holds is 999.999.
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
            "CREATE TABLE [LayoutTemplateInfo] ([ID] uniqueidentifier NOT NULL PRIMARY KEY, [OrderNo] int IDENTITY (1,1) NOT NULL)",
            "CREATE TABLE [Image] ([ID] uniqueidentifier NOT NULL PRIMARY KEY, [Name] nvarchar(256) NULL, [ImageData] image NULL)",
            "CREATE TABLE [TaxRateType] ([ID] uniqueidentifier NOT NULL PRIMARY KEY, [TaxRate] numeric(6,3) NOT NULL, [OrderNo] int NOT NULL, [Visibility] bit NOT NULL, [TaxTypeID] uniqueidentifier NOT NULL, [FromDate] datetime NOT NULL)",
        };

        /// <summary>
        /// 空のデータファイルを作成します。既にあるファイルは上書きします。
        /// </summary>
        /// <param name="dataSource">作成するデータファイルのパス</param>
        public static void CreateDataBase(string dataSource)
        {
            // SQLiteConnection.CreateFile creates an empty file at the path and replaces any file
            // already there.
            SQLiteConnection.CreateFile(dataSource);
            using (var connection = new SqlCeConnection(DataBaseEngine.CreateConnectionStringBuilder(dataSource).ConnectionString))
            {
                connection.Open();
                // A failing statement throws out of the loop, leaving the file with only the
                // tables created before it.
                foreach (var text in CreateTableTexts)
                {
                    using (var command = new SqlCeCommand(text, connection))
                    {
                        command.ExecuteNonQuery();
                    }
                }
                // The values are passed as parameters rather than spliced into the SQL text, and
                // exactly one version row is written.
                using (var command = new SqlCeCommand("INSERT INTO [SeikyuVersion] ([ID], [DataVersion]) VALUES (@ID, @DataVersion)", connection))
                {
                    command.Parameters.AddWithValue("@ID", InternalSystemID.SeikyuVersionID);
                    command.Parameters.AddWithValue("@DataVersion", DataVersion);
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
