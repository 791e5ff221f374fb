/*
 * Makes one TaxRateType row, picked by its fixed ID, visible by setting its Visibility column to
 * true in the version 18 database. Convert only passes the shared connection to UpdateData, which
 * runs the single UPDATE.
 */
using System;
using System.Data.SqlServerCe;
using System.Linq.Expressions;

using Obtato.Seikyu.Converter.Seikyu18;
using Obtato.Seikyu.Converter.Seikyu18.Model;
using Obtato.Seikyu.Converter.Seikyu18.Data.DataSource;

namespace Obtato.Seikyu.Converter.DataConvert.To18
{
    /// <summary>
    /// 税取扱分テーブル変換クラス
    /// </summary>
    internal class ConvertTaxRateType : To18ConvertBasicBase
    {
        /// <summary>
        /// 税率区分の表示フィールド変更
        /// </summary>
        private const string UPDATE_TAX_RATE_TYPE_TEXT = "UPDATE TaxRateType SET " +
                                                         "Visibility = 'true' " +
                                                         "WHERE ID = 'FB634668-E4DB-4785-BEC7-1DDD57B5749B'; ";
        
        /// <summary>
        /// 消費税種別変換メソッド
        /// </summary>
        internal override void Convert()
        {
            // If no row has that ID, the UPDATE changes nothing, and running it again leaves the
            // same result.
            this.UpdateData(Seikyu18DBConnection);
        }

        /// <summary>
        /// 更新メソッド
        /// </summary>
        /// <param name="connection"></param>
        private void UpdateData(SqlCeConnection connection)
        {
            // 特定の税区分の税率区分表示フィールドのUpdate
            ExecuteNonQuery(connection, string.Format(UPDATE_TAX_RATE_TYPE_TEXT));
        }

    }     

}
