/*
 * Sets TaxTypeID on one TaxRate row, picked by its fixed ID, in the version 18 database. The new
 * value is the same tax type ID that the version 18 ConvertTaxType inserts when it is missing.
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
    /// 税取扱分入力テーブル変換クラス
    /// </summary>
    internal class ConvertTaxRate : To18ConvertBasicBase
    {
        /// <summary>
        /// 特定の税区分の売上/総仕入/交通費の各消費税額計算方法のフィールド変更
        /// </summary>
        private const string UPDATE_TAX_RATE_TEXT = "UPDATE TaxRate SET " +
                                                    "TaxTypeID = 'aef0e738-d833-45d7-81d5-28354c6793bb' " +
                                                    "WHERE ID = 'A1124C3A-57D5-4933-8821-AFD3CC01C05D'; ";

        /// <summary>
        /// 税取扱分入力変換メソッド
        /// </summary>
        internal override void Convert()
        {
            // string.Format with no arguments returns the SQL unchanged, because the text holds no
            // placeholders.
            this.ExecuteNonQuery(Seikyu18DBConnection, string.Format(UPDATE_TAX_RATE_TEXT));
        }

    }     

}
