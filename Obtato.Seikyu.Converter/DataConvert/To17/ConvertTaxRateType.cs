/*
 * Upgrades the TaxRateType table in the Seikyu17 database in three steps, which Convert runs in a
 * fixed order. First it adds the ReductionType and Visibility columns. Next it inserts one new
 * rate-type row. Last it sets OrderNo on three existing rows, to 5, 4 and 3. The insert names no
 * columns, so its seven values are matched to the table's columns in order, and by then those
 * columns include the two that CreateTable added. Running the insert before the OrderNo updates
 * follows the order that InsertData's own comment states.
 */
using System;
using System.Data.SqlServerCe;
using Obtato.Seikyu.Converter.Seikyu16.Data.DataSource;
using Obtato.Seikyu.Converter.Seikyu16.Model;
using Obtato.Seikyu.Converter.Seikyu17;
using Obtato.Seikyu.Converter.Seikyu18.Data.DataSource;
using Obtato.Seikyu.Converter.Seikyu18.Model;
using Obtato.Seikyu.Converter.Utilities;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.DataConvert.To17
{
    /// <summary> 税率タイプ変換クラス </summary>
    class ConvertTaxRateType : To17ConvertBasicBase
    {
        #region Constants

        /// <summary>既存データの非課税、対象外テーブルに列を追加するSQL文</summary>
        private const string ALTER_TABLE_TAX_RATE_TYPE_ADD = @"ALTER TABLE TaxRateType ADD ReductionType int NOT NULL DEFAULT '0', Visibility bit NOT NULL DEFAULT 'TRUE';";

        /// <summary>軽減内消費税額内訳と国税・地方税内訳を追加するSQL文</summary>
        private const string INSERT_TAX_RATE_TYPE_TEXT = @"INSERT INTO TaxRateType VALUES('{0}', '{1}', '{2}', '{3}', '{4}', '{5}', '{6}');";

        /// <summary> 非課税、対象外の税率表示順序を更新するSQL文。</summary>
        private const string UPDATE_TAX_RATE_TYPE_TEXT = @"UPDATE TaxRateType SET OrderNo = '{0}' WHERE ID = '{1}'; ";
        #endregion

        #region Override Method

        /// <summary> 変換処理を実行します。 </summary>
        internal override void Convert()
        {
            //既存テーブルに列を追加する
            CreateTable(Seikyu17DBConnection);

            //軽減税率設定(軽減内消費税額内訳と国税・地方税内訳)を既存テーブルに追加する
            InsertData(Seikyu17DBConnection);
            
            //非課税と対象外の税率表示順序を更新する
            UpdateData(Seikyu17DBConnection);
        }

        /// <summary> 既存テーブルへの列追加処理 </summary>
        /// <param name="connection"></param>
        private void CreateTable(SqlCeConnection connection)
        {
            // The NOT NULL DEFAULT clauses give every existing row ReductionType 0 and Visibility
            // true. A second run fails because the columns already exist.
            ExecuteNonQuery(connection, ALTER_TABLE_TAX_RATE_TYPE_ADD);
        }

        /// <summary> データ挿入 </summary>
        /// <param name="connection"></param>
        private void InsertData(SqlCeConnection connection)
        {
            //表示順序を更新する前に、軽減税率を追加する。
            //①軽減内消費税額内訳
            ExecuteNonQuery(connection, string.Format(INSERT_TAX_RATE_TYPE_TEXT, "{FB634668-E4DB-4785-BEC7-1DDD57B5749B}", "8", "2", "true", "false", "1", "false"));
        }

        /// <summary> データ上書き </summary>
        /// <param name="connection"></param>
        private void UpdateData(SqlCeConnection connection)
        {
            //①非課税
            ExecuteNonQuery(connection, string.Format(UPDATE_TAX_RATE_TYPE_TEXT, "5", "{CD681F54-079C-4063-9B6C-D37C716DB42A}"));
            //②対象外
            ExecuteNonQuery(connection, string.Format(UPDATE_TAX_RATE_TYPE_TEXT, "4", "{98A7E4E5-4D66-4510-85D4-44776395E45D}"));
            //③不課税
            ExecuteNonQuery(connection, string.Format(UPDATE_TAX_RATE_TYPE_TEXT, "3", "{43C0090A-A138-4466-AEE1-18888093A2C4}"));
           
        }

        #endregion
    }
}
