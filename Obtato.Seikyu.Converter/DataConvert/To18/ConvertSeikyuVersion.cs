/*
 * Writes the fixed data version into the SeikyuVersion row whose ID is the constant GUID, running
 * a single UPDATE over the Seikyu18 connection when Convert is called.
 */
using System;
using Obtato.Seikyu.Converter.Seikyu18.Data.DataSource;

namespace Obtato.Seikyu.Converter.DataConvert.To18
{
    internal class ConvertSeikyuVersion : To18ConvertBasicBase
    {
        /// <summary>
        /// 請求書バージョン
        /// </summary>
        private const string SeikyuVersion = "18.0.1";
        private const string UPDATE_SEIKYU_VERSION_TEXT = "UPDATE SeikyuVersion SET DataVersion = '{0}' WHERE ID = '18613474-a860-494d-b417-473efa22da58' ";

        internal override void Convert()
        {
            ExecuteNonQuery(Seikyu18DBConnection, string.Format(UPDATE_SEIKYU_VERSION_TEXT, SeikyuVersion));
        }
    }
}
