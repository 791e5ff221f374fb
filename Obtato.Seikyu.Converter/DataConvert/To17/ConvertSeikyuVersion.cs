/*
 * Sets the Seikyu17 database's data version to 17.0.1 by updating DataVersion on the SeikyuVersion
 * row with a fixed ID.
 */
using System;
using System.Data.SqlServerCe;
using Obtato.Seikyu.Converter.Seikyu16;
using Obtato.Seikyu.Converter.Seikyu16.Data.DataSource;
using Obtato.Seikyu.Converter.Seikyu16.Model;
using Obtato.Seikyu.Converter.Seikyu17;
using Obtato.Seikyu.Converter.Seikyu18.Data.DataSource;
using Obtato.Seikyu.Converter.Seikyu18.Model;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.DataConvert.To17
{
    /// <summary> データバージョン移行変換シナリオ </summary>
    class ConvertSeikyuVersion : To17ConvertBasicBase
    {
        #region Constants

        /// <summary> ver17.0.1 </summary>
        private const string SeikyuVersion = "17.0.1";

        /// <summary> データバージョンを更新するSQL文。<para>1:バージョン</para></summary>
        private const string UPDATE_SEIKYU_VERSION_TEXT = "UPDATE SeikyuVersion SET DataVersion = '{0}' WHERE ID = '18613474-a860-494d-b417-473efa22da58' ";

        #endregion

        #region ConvertBasicBase Method

        /// <summary> 変換処理を実行します。 </summary>
        internal override void Convert()
        {
            // The version is inlined with string.Format, giving SET DataVersion = '17.0.1'; if no
            // row has that ID, the UPDATE changes zero rows.
            string sql = string.Format(UPDATE_SEIKYU_VERSION_TEXT, SeikyuVersion);

            ExecuteNonQuery(Seikyu17DBConnection, sql);
        }

        #endregion
    }
}
