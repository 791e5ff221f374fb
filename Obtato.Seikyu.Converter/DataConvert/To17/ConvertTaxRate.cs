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
    /// <summary> 税率情報変換クラス </summary>
    class ConvertTaxRate : To17ConvertBasicBase
    {
        #region Constants

        /// <summary> 消費税率設定日付 </summary>
        private const string FROM_DATE = "2019/10/01"; 

        /// <summary> 軽減税率情報を更新するSQL文 </summary>
        private const string UPDATE_TAX_RATE_TEXT = @"UPDATE TaxRate SET FromDate = '{0}' WHERE ID = 'D247A1C6-BDB6-4A68-BCB5-555F578D7135' ";

        /// <summary> 軽減税率情報を追加するSQL文 </summary>
        private const string INSERT_TAX_RATE_TEXT = @"INSERT INTO TaxRate VALUES('{0}', '{1}', '{2}', '{3}', '{4}');";
        #endregion

        #region Override Method

        /// <summary> 変換処理を実行します。 </summary>
        internal override void Convert()
        {
            //既存データの軽減税率情報にFROM_DATEを設定
            ExecuteNonQuery(Seikyu17DBConnection, string.Format(UPDATE_TAX_RATE_TEXT, FROM_DATE));

            //FROM_DATEから適用する軽減税率情報を追加
            ExecuteNonQuery(Seikyu17DBConnection, string.Format(INSERT_TAX_RATE_TEXT, "{A1124C3A-57D5-4933-8821-AFD3CC01C05D}", "{29563EF3-6807-435E-91A8-705A0A82A826}", "{FB634668-E4DB-4785-BEC7-1DDD57B5749B}", FROM_DATE, "false"));
        }
        
        #endregion
    }
}
