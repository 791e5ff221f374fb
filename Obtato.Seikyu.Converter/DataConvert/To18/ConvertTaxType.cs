/*
 * Makes sure the version 18 TaxType table holds a row with a fixed ID, then changes the display
 * order of another fixed row. InsertData first queries the table through the data access layer and
 * inserts the row only when none has that ID, so a second run adds no duplicate. UpdateData then
 * runs a plain UPDATE on the same connection.
 */
using System;
using System.Data.SqlServerCe;
using System.Linq;
using System.Linq.Expressions;

using Obtato.Seikyu.Converter.Seikyu18;
using Obtato.Seikyu.Converter.Seikyu18.Model;
using Obtato.Seikyu.Converter.Seikyu18.Data.DataSource;

namespace Obtato.Seikyu.Converter.DataConvert.To18
{
    /// <summary>
    /// 消費税種別変換クラス
    /// </summary>
    internal class ConvertTaxType : To18ConvertBasicBase
    {
        /// <summary>
        /// 消費税種別[課税（軽）]フィールドの表示順変更
        /// </summary>
        private const string UPDATE_TAX_TYPE_TEXT = "UPDATE TaxType SET " +
                                                    "OrderNo = '3' " +
                                                    "WHERE ID = '67C2F160-6F0C-4C49-871C-E90EE61E5B68'; ";

        /// <summary>
        /// 消費税種別[課税（軽）]のフィールド追加
        /// </summary>
        private const string INSERT_TAX_TYPE_TEXT = "INSERT INTO TaxType " +
                                                    "VALUES('{0}', '{1}', '{2}', '{3}', '{4}');";
        
        /// <summary>
        /// 消費税種別変換メソッド
        /// </summary>
        internal override void Convert()
        {
            this.InsertData(Seikyu18DBConnection);
            this.UpdateData(Seikyu18DBConnection);
        }

        /// <summary>
        /// 特定の消費税種別のOrder更新
        /// </summary>
        /// <param name="connection"></param>
        private void UpdateData(SqlCeConnection connection)
        {
            // 特定の消費税種別の表示順フィールドをUpdate
            ExecuteNonQuery(connection, string.Format(UPDATE_TAX_TYPE_TEXT));
        }

        /// <summary>
        /// 特定の消費税種別の追加（データなしの場合）
        /// </summary>
        /// <param name="connection"></param>
        private void InsertData(SqlCeConnection connection)
        {
            // 「課税（軽）」が登録されていない場合は追加する
            var existKazeiKei = Seikyu18DataAccess.GetQuery<TaxType, ITaxTypeDao>(Seikyu18DBConnection).Where(
                x => x.ID == new Guid("aef0e738-d833-45d7-81d5-28354c6793bb")).FirstOrDefault();

            // A null from FirstOrDefault means no row has that ID, and that is the only case that
            // inserts.
            if (existKazeiKei == null)
            {
                // The INSERT names no columns, so the five values must follow the table's column
                // order. The braced GUID is passed as an argument, so string.Format copies its
                // braces literally instead of reading them as a placeholder.
                ExecuteNonQuery(connection, string.Format(INSERT_TAX_TYPE_TEXT,
                    "{aef0e738-d833-45d7-81d5-28354c6793bb}", "課税(軽)", "2", "true", "false"));
            }
        }
    }     

}
