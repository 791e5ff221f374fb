/*
 * Stamps the main database with data version 22.0.1 by updating the SeikyuVersion row that has a
 * fixed ID.
 */
using System;
using System.Data.SQLite;

namespace Obtato.Seikyu.Converter.DataConvert.To22
{
    /// <summary>
    /// Version 21.0 → 22.0 のデータベースの更新を行うクラスを提供します。
    /// </summary>
    internal class ConvertSeikyuVersion : To22ConvertBasicBase
    {
        /// <summary>
        /// データ更新バージョン
        /// </summary>
        private const string SeikyuVersion = "22.0.1";

        /// <summary>
        /// This is the key of the row that is updated. If no row has this ID, the UPDATE changes
        /// zero rows and raises no error.
        /// </summary>
        private readonly Guid SeikyuVersionId = new Guid("18613474-a860-494d-b417-473efa22da58");

        private const string UPDATE_SEIKYU_VERSION_TEXT
                    = "UPDATE SeikyuVersion SET DataVersion = @DataVersion "
                    + "WHERE ID = @ID";

        /// <summary>
        /// 変換処理を実行
        /// </summary>
        internal override void Convert()
        {
            var parameters = new SQLiteParameter[]
            {
                new SQLiteParameter("@ID", SeikyuVersionId),
                new SQLiteParameter("@DataVersion", SeikyuVersion)
            };

            // This runs through the base helper, so any failure surfaces as ConverterException.
            this.ExecuteNonQuery(Seikyu22DBConnection, UPDATE_SEIKYU_VERSION_TEXT, parameters);
        }
    }
}
