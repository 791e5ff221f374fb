/*
 * Writes the fixed data version string into the SeikyuVersion row with the fixed ID in the version
 * 20 database, using the base class's SqlCe helper.
 */
using System;
using System.Data.SqlServerCe;

namespace Obtato.Seikyu.Converter.DataConvert.To20
{
    /// <summary>
    /// SeikyuVersionクラスのConvertクラスー
    /// </summary>
    internal class ConvertSeikyuVersion : To20ConvertBasicBase
    {
        /// <summary>
        /// 請求書バージョンマスタにSeikyuVersionが保持されて以降のプログラムバージョン
        /// </summary>
        private const string SeikyuVersion = "20.0.1";

        /// <summary>
        /// 請求書バージョン更新SQL
        /// </summary>
        private const string UPDATE_SEIKYU_VERSION_TEXT = "UPDATE SeikyuVersion SET DataVersion = '{0}' WHERE ID = '18613474-a860-494d-b417-473efa22da58' ";

        /// <summary>
        /// 請求書バージョン変換メソッド
        /// </summary>
        internal override void Convert()
        {
            // The version is formatted into the quoted {0}, giving DataVersion = '20.0.1'. A
            // failure surfaces as a ConverterException from the base helper.
            this.ExecuteNonQuery(Seikyu20DBConnection, string.Format(UPDATE_SEIKYU_VERSION_TEXT, SeikyuVersion));
        }
    }
}
