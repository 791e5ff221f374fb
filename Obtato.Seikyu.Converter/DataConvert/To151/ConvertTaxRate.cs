/*
 * Writes FROM_DATE into the FromDate column of one fixed TaxRate row with a single UPDATE on the
 * 15.1 connection set by the caller.
 */
namespace Obtato.Seikyu.Converter.DataConvert.To151
{
    /// <summary>
    /// 税金の更新情報を設定する
    /// </summary>
    internal class ConvertTaxRate : To151ConvertBasicBase
    {
        #region 定数

        /// <summary>
        /// 適応開始日
        /// </summary>
        private const string FROM_DATE = "2017/04/01";

        /// <summary>
        /// 税率更新パス
        /// </summary>
        private const string UPDATE_TAX_RATE_TEXT = "UPDATE TaxRate "
            + "SET FromDate = '{0}' "
            + "WHERE ID = 'D247A1C6-BDB6-4A68-BCB5-555F578D7135' ";

        #endregion

        #region メソッド

        /// <summary>
        /// コンバートを行う
        /// </summary>
        internal override void Convert()
        {
            // string.Format places the value inside the quoted literal; a missing row changes
            // nothing and throws nothing.
            ExecuteNonQuery(Seikyu151DBConnection, string.Format(UPDATE_TAX_RATE_TEXT, FROM_DATE));
        }

        #endregion
    }
}
