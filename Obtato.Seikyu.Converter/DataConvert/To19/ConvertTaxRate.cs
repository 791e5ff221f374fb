/*
 * Drops the whole TaxRate table from the version 19 database with one statement, without reading
 * its rows first.
 */
using System;
using System.Data.SqlServerCe;

using Obtato.Seikyu.Converter.Seikyu19;

namespace Obtato.Seikyu.Converter.DataConvert.To19
{
    /// <summary>
    /// 税取扱分入力テーブル変換クラス
    /// </summary>
    internal class ConvertTaxRate : To19ConvertBasicBase
    {
        /// <summary>
        /// TaxRateテーブル削除定義文
        /// </summary>
        private const string DROP_TAX_RATE_TEXT = "DROP TABLE [TaxRate]; ";

        /// <summary>
        /// 税取扱分入力変換メソッド
        /// </summary>
        internal override void Convert()
        {
            // DROP TABLE has no existence check, so running it against a database without TaxRate
            // errors here.
            this.ExecuteNonQuery(Seikyu19DBConnection, string.Format(DROP_TAX_RATE_TEXT));
        }
    }
}
