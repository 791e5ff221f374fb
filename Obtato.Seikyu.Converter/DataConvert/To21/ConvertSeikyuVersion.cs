/*
 * Copies the SeikyuVersion table from the version 20 database to the version 21 database through
 * the generic base, then writes a fixed data version string into the row with the fixed ID. The
 * UPDATE binds both values as SQLite parameters instead of building them into the SQL text.
 */
using System;
using System.Data.SqlServerCe;
using System.Text;
using System.Data.SQLite;

using Obtato.Seikyu.Converter.Utilities;
using Obtato.Seikyu.Converter.Seikyu20.Model;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource;
using Obtato.Seikyu.Converter.Seikyu21.Data.DataSource;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.DataConvert.To21
{
    /// <summary>
    /// SeikyuVersionクラスのConvertクラスー
    /// </summary>
    internal class ConvertSeikyuVersion : To21ConvertBasicBaseTemplate<Seikyu20.Model.SeikyuVersion, ISeikyuVersionDao, Model.SeikyuVersion, BizLogic.Data.DataSource.ISeikyuVersionDao>
    {
        /// <summary>
        /// 請求書バージョンマスタにSeikyuVersionが保持されて以降のプログラムバージョン
        /// </summary>
        private const string SeikyuVersion = "21.0.1";

        /// <summary>
        /// 請求書バージョン更新SQL
        /// </summary>
        private const string UPDATE_SEIKYU_VERSION_TEXT = @"UPDATE SeikyuVersion SET DataVersion = @DataVersion WHERE ID = @ID";

        /// <summary>
        /// SeikyuVersionクラスのIDプロパティー
        /// </summary>
        private readonly Guid SeikyuVersionId = new Guid("18613474-a860-494d-b417-473efa22da58");

        /// <summary>
        /// コンバートクラス
        /// </summary>
        internal override void Convert()
        {
            // The copy must run first, because the UPDATE only matches a row that already exists
            // in the new database. If it matches no row, it changes nothing and raises no error.
            base.Convert();

            var parameters = new SQLiteParameter[]{
                new SQLiteParameter("@ID", SeikyuVersionId),
                new SQLiteParameter("@DataVersion", SeikyuVersion)
            };

            this.ExecuteNonQuery(Seikyu21DBConnection, UPDATE_SEIKYU_VERSION_TEXT, parameters);
        }
    }
}
