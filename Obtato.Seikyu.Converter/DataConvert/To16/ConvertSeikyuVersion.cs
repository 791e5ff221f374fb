/*
 * Writes the fixed version "16.0.1" into the DataVersion column of the one SeikyuVersion row with
 * a fixed ID.
 */
using System;

namespace Obtato.Seikyu.Converter.DataConvert.To16
{
    /// <summary>
    /// バージョン情報
    /// </summary>
    internal class ConvertSeikyuVersion : To16ConvertBasicBase
    {
        /// <summary>
        /// 最新の請求書バージョン情報を表します。
        /// </summary>
        private const string SeikyuVersion = "16.0.1";

        /// <summary>
        /// バージョン情報のクエリ文を表します。
        /// </summary>
        private const string UPDATE_SEIKYU_VERSION_TEXT = "UPDATE SeikyuVersion SET DataVersion = '{0}' WHERE ID = '18613474-a860-494d-b417-473efa22da58' ";

        internal override void Convert()
        {
            // Only the row with that ID is updated; if no row has it, nothing changes and no error
            // is raised.
            ExecuteNonQuery(this.Seikyu16DBConnection, string.Format(UPDATE_SEIKYU_VERSION_TEXT, SeikyuVersion));
        }
    }
}
