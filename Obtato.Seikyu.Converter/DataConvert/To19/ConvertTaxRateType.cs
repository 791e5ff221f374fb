/*
 * Rebuilds the TaxRateType table of the version 19 database. Convert drops the table, recreates it
 * with a new schema and primary key, and fills it with a fixed set of rows. The nested static
 * TaxRateTypeList holds the SQL texts and an in-memory dictionary of five rate rows.
 * DefinedTaxRateTypeRecords turns each of those rows into a list of named parameters, which
 * CreateTable passes to a parameterised INSERT. The same dictionary also backs a lookup from a tax
 * rate and a reduction type to a TaxRateType ID. Rows the table held before the drop are lost,
 * since nothing reads them first.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Linq;
using System.Linq.Expressions;

using Obtato.Seikyu.Converter.Seikyu19;

namespace Obtato.Seikyu.Converter.DataConvert.To19
{
    /// <summary>
    /// 税取扱分テーブル変換クラス
    /// </summary>
    internal class ConvertTaxRateType : To19ConvertBasicBase
    {
        #region #定数

        /// <summary>
        /// TaxRateTypeテーブル削除定義文
        /// </summary>
        private const string DROP_TAX_RATE_TYPE_TEXT = "DROP TABLE [TaxRateType]; ";

        #endregion

        /// <summary>
        /// 税率区分変換メソッド
        /// </summary>
        internal override void Convert()
        {
            // The drop must come before the create, because CREATE TABLE fails while a table of
            // the same name still exists.
            this.DropTable();
            this.CreateTable();
        }

        /// <summary>
        /// TaxRateTypeテーブル削除メソッド
        /// </summary>
        private void DropTable()
        {
            this.ExecuteNonQuery(Seikyu19DBConnection, string.Format(DROP_TAX_RATE_TYPE_TEXT));
        }

        /// <summary>
        /// TaxRateTypeテーブル作成と初期データ登録メソッド
        /// </summary>
        private void CreateTable()
        {
            // Creates the table with six NOT NULL columns, so every insert below must supply all
            // six parameters.
            this.ExecuteNonQuery(Seikyu19DBConnection, TaxRateTypeList.CREATE_TAX_RATE_TYPE_TEXT);
            // The primary key on ID is added before the inserts, so a duplicate ID among the fixed
            // rows would fail at insert time.
            this.ExecuteNonQuery(Seikyu19DBConnection, TaxRateTypeList.ALTER_PK_TAX_RATE_TYPE_TEXT);

            // The property builds a new list on each read. It is read once here, giving one
            // parameter list per dictionary entry, five rows in all.
            foreach (var param in TaxRateTypeList.DefinedTaxRateTypeRecords)
            {
                // Each INSERT binds @ID, @TaxRate, @OrderNo, @Visibility, @TaxTypeID and @FromDate
                // by name from that row's parameter list.
                this.ExecuteNonQueryWithParameters(Seikyu19DBConnection, TaxRateTypeList.INSERT_TAX_RATE_INFO_TEXT, param);
            }
        }

        /// <summary>
        /// Static holder shared by CreateTable and any caller of the lookup. The dictionary is
        /// built once, when the type is first used, and no code here writes to it afterwards.
        /// </summary>
        public static class TaxRateTypeList
        {

            #region 定数

            /// <summary>
            /// TaxRateTypeテーブル作成定義文
            /// </summary>
            public const string CREATE_TAX_RATE_TYPE_TEXT = "CREATE TABLE [TaxRateType] ([ID] uniqueidentifier NOT NULL, [TaxRate] numeric(6,3)  NOT NULL, [OrderNo] int  NOT NULL, [Visibility] bit NOT NULL, [TaxTypeID] uniqueidentifier NOT NULL, [FromDate] datetime NOT NULL);";

            /// <summary>
            /// TaxRateTypeテーブル主キー設定定義文
            /// </summary>
            public const string ALTER_PK_TAX_RATE_TYPE_TEXT = "ALTER TABLE [TaxRateType] ADD CONSTRAINT [PK_TaxRateInfo] PRIMARY KEY ([ID]);";

            /// <summary>
            /// TaxRateTypeテーブル初期データ登録文
            /// </summary>
            public const string INSERT_TAX_RATE_INFO_TEXT = "INSERT INTO [TaxRateType] ([ID],[TaxRate],[OrderNo],[Visibility],[TaxTypeID],[FromDate])VALUES(@ID,@TaxRate,@OrderNo,@Visibility,@TaxTypeID,@FromDate);";

            #endregion

            #region 変数

            /// <summary>
            /// TaxRateTypeマスタに登録されている消費税率の一覧
            /// </summary>
            private static Dictionary<TaxRateTypeListID, Obtato.Seikyu.Converter.Seikyu20.Model.TaxRateType> _taxRateTypeList =
                new Dictionary<TaxRateTypeListID, Obtato.Seikyu.Converter.Seikyu20.Model.TaxRateType>()
                {
                    {
                        TaxRateTypeListID.Hikazei,
                        new Obtato.Seikyu.Converter.Seikyu20.Model.TaxRateType()
                        {
                            ID = new Guid("{CD681F54-079C-4063-9B6C-D37C716DB42A}"),
                            TaxRate = 0,
                            OrderNo = 5,
                            Visibility = true,
                            TaxTypeID = new Guid("{67C2F160-6F0C-4C49-871C-E90EE61E5B68}"),
                            FromDate = new DateTime(1900, 01, 01),
                        }
                }, 
                {
                        TaxRateTypeListID.Kazei5,
                        new Obtato.Seikyu.Converter.Seikyu20.Model.TaxRateType()
                        {
                            ID = new Guid("{98A7E4E5-4D66-4510-85D4-44776395E45D}"),
                            TaxRate = 5,
                            OrderNo = 4,
                            Visibility = true,
                            TaxTypeID = new Guid("{29563EF3-6807-435E-91A8-705A0A82A826}"),
                            FromDate = new DateTime(1997, 04, 01),
                        }
                }, 
                {
                        TaxRateTypeListID.Kazei8,
                        new Obtato.Seikyu.Converter.Seikyu20.Model.TaxRateType()
                        {
                            ID = new Guid("{43C0090A-A138-4466-AEE1-18888093A2C4}"),
                            TaxRate = 8,
                            OrderNo = 3,
                            Visibility = true,
                            TaxTypeID = new Guid("{29563EF3-6807-435E-91A8-705A0A82A826}"),
                            FromDate = new DateTime(2014, 04, 01),
                        }
                }, 
                {
                        TaxRateTypeListID.Kazei10,
                        new Obtato.Seikyu.Converter.Seikyu20.Model.TaxRateType()
                        {
                            ID = new Guid("{86211187-0061-4F26-B228-F7C5A9F30345}"),
                            TaxRate = 10,
                            OrderNo = 1,
                            Visibility = true,
                            TaxTypeID = new Guid("{29563EF3-6807-435E-91A8-705A0A82A826}"),
                            FromDate = new DateTime(2019, 10, 01),
                        }
                }, 
                {
                        TaxRateTypeListID.Keigen8,
                        new Obtato.Seikyu.Converter.Seikyu20.Model.TaxRateType()
                        {
                            ID = new Guid("{FB634668-E4DB-4785-BEC7-1DDD57B5749B}"),
                            TaxRate = 8,
                            OrderNo = 2,
                            Visibility = true,
                            TaxTypeID = new Guid("{aef0e738-d833-45d7-81d5-28354c6793bb}"),
                            FromDate = new DateTime(2019, 10, 01),
                        }
                }, 
        };

            #endregion

            #region 列挙定義

            /// <summary>
            /// TaxRateTypeマスタに登録されている消費税率の定義文の列挙定義
            /// </summary>
            private enum TaxRateTypeListID
            {
                /// <summary>
                /// These are the dictionary's keys. The enum is private, so only code inside
                /// TaxRateTypeList can pick a row by key.
                /// </summary>
                Hikazei,//非課税のデータ（ID:CD681F54-079C-4063-9B6C-D37C716DB42A）
                Kazei5,//課税5%のデータ（ID:98A7E4E5-4D66-4510-85D4-44776395E45D）
                Kazei8,//課税8%のデータ（ID:43C0090A-A138-4466-AEE1-18888093A2C4）
                Kazei10,//課税10%のデータ（ID:86211187-0061-4F26-B228-F7C5A9F30345）
                Keigen8,//軽減8%のデータ（ID:FB634668-E4DB-4785-BEC7-1DDD57B5749B）
            }

            #endregion

            /// <summary>
            /// 税率区分テーブル作成時に設定する初期データ群取得
            /// </summary>
            public static List<List<KeyValuePair<string, object>>> DefinedTaxRateTypeRecords
            {
                get
                {
                    // Each entry becomes six key/value pairs whose keys match the INSERT
                    // placeholders. For example, the Kazei10 entry gives @TaxRate 10 and @OrderNo
                    // 1.
                    var retList = new List<List<KeyValuePair<string, object>>>();

                    // Values are read in the dictionary's enumeration order, which sets the order
                    // of the INSERTs. Each row carries its own OrderNo column, so display order
                    // does not depend on this order.
                    _taxRateTypeList.Values.ToList().ForEach(x =>
                    {
                        var param = new List<KeyValuePair<string, object>>();
                        param.Add(new KeyValuePair<string, object>("@ID", x.ID));
                        param.Add(new KeyValuePair<string, object>("@TaxRate", x.TaxRate));
                        param.Add(new KeyValuePair<string, object>("@OrderNo", x.OrderNo));
                        param.Add(new KeyValuePair<string, object>("@Visibility", x.Visibility));
                        param.Add(new KeyValuePair<string, object>("@TaxTypeID", x.TaxTypeID));
                        param.Add(new KeyValuePair<string, object>("@FromDate", x.FromDate));
                        retList.Add(param);

                    });

                    // A new list is returned on each get, so callers can change it without
                    // touching the dictionary.
                    return retList;

                }
                private set { }
            }

            /// <summary>
            /// 消費税率と軽減税率区分を元に、対象の税率区分マスタ項目のIDを取得する
            /// </summary>
            /// <param name="taxRate"></param>
            /// <param name="reductionType"></param>
            /// <returns></returns>
            public static Guid GetTaxRateTypeIDfromTaxRateAndReductionType(decimal? taxRate, int? reductionType)
            {

                // A null rate returns Guid.Empty, whatever the reduction type.
                if (!taxRate.HasValue)
                    return Guid.Empty;


                // A reduction type of 1 returns the Keigen8 entry's ID regardless of taxRate; for
                // example, (10, 1) still gives the Keigen8 ID.
                if (reductionType == 1 && reductionType.HasValue)
                    return _taxRateTypeList[TaxRateTypeListID.Keigen8].ID;

                // Otherwise the rows are filtered on TaxTypeID and on TaxRate equal to the given
                // rate, and First returns the ID of the first match in dictionary order. A rate
                // with no row, such as 3, makes First throw InvalidOperationException.
                return _taxRateTypeList.Values
                    .Where(x => x.TaxTypeID != _taxRateTypeList[TaxRateTypeListID.Keigen8].ID)
                    .Where(x => x.TaxRate == taxRate).First().ID;
            }

        }
    }
}
