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
    /// <summary> 商品情報変換シナリオ </summary>
    class ConvertProductInfo : To17ConvertBasicBase
    {
        #region Constants

        /// <summary> テーブルに列を追加するSQL文 </summary>
        private const string ALTER_TABLE_PRODUCT_INFO_ADD = @"ALTER TABLE ProductInfo ADD ReductionType int";

        #endregion

        #region ConvertBase

        /// <summary> 変換処理を実行します。 </summary>
        internal override void Convert()
        {
            //商品情報テーブルに列を追加
            ExecuteNonQuery(Seikyu17DBConnection, ALTER_TABLE_PRODUCT_INFO_ADD);
        }

        #endregion
    }
}
