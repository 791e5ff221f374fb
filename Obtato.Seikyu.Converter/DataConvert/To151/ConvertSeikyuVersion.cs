/*
 * Sets the stored data version to 15.1.1 with a single UPDATE on the SeikyuVersion table, run
 * through the inherited ExecuteNonQuery on the 15.1 connection that the caller must set and open
 * beforehand.
 */
using System.Data.SqlServerCe;

namespace Obtato.Seikyu.Converter.DataConvert.To151
{
    /// <summary>
    /// 新請求君バージョン管理の15.1.1への更新を行う
    /// </summary>
    internal class ConvertSeikyuVersion : To151ConvertBasicBase
    {
        #region 定数

        /// <summary>
        /// 新請求君バージョン
        /// </summary>
        private const string SeikyuVersion = "15.1.1";

        /// <summary>
        /// 新請求君バージョン管理更新パス
        /// </summary>
        private const string UPDATE_SEIKYU_VERSION_TEXT = "UPDATE SeikyuVersion "
            + "SET DataVersion = '{0}' "
            + "WHERE ID = '18613474-a860-494d-b417-473efa22da58' ";

        #endregion

        #region メソッド

        /// <summary>
        /// コンバートを行う
        /// </summary>
        internal override void Convert()
        {
            // Only the row with the fixed ID changes; if that row is missing, the update touches
            // no rows and raises no error, because the affected count is ignored.
            ExecuteNonQuery(Seikyu151DBConnection, string.Format(UPDATE_SEIKYU_VERSION_TEXT, SeikyuVersion));
        }

        #endregion
    }
}
