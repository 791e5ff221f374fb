/*
 * Drops the whole TaxType table from the version 19 database with one statement; its rows are not
 * read or moved before the drop.
 */
using System;
using System.Data.SqlServerCe;
using System.Linq.Expressions;

using Obtato.Seikyu.Converter.Seikyu18;
using Obtato.Seikyu.Converter.Seikyu18.Model;
using Obtato.Seikyu.Converter.Seikyu18.Data.DataSource;

namespace Obtato.Seikyu.Converter.DataConvert.To19
{
    /// <summary>
    /// 消費税種別変換クラス
    /// </summary>
    internal class ConvertTaxType : To19ConvertBasicBase
    {
        #region ★定数

        /// <summary>
        /// TaxTypeテーブル削除定義文
        /// </summary>
        private const string DROP_TAX_TYPE_TEXT = "DROP TABLE [TaxType]; ";

        #endregion

        /// <summary>
        /// 消費税種別変換メソッド
        /// </summary>
        internal override void Convert()
        {
            // string.Format returns the text unchanged because it holds no placeholders. The
            // statement errors if TaxType no longer exists.
            this.ExecuteNonQuery(Seikyu19DBConnection, string.Format(DROP_TAX_TYPE_TEXT));
        }

    }
}
