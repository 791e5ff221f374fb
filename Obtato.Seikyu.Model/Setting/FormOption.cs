/*
 * Holds the options that control new forms and their printing, stored as one serializable part of
 * Setting: rounding modes, era, default tax counting, the next form number, auto-registration of
 * customers and products, and display and per-tax-rate printing choices. It has no logic; only the
 * constructor sets starting values.
 */
using System;

namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// 帳票の設定(オプション)
    /// </summary>
    [Serializable]
    public class FormOption
    {
        /// <summary>
        /// Enum properties start at their zero value and the other flags at false, so only the
        /// serial number and the list total need explicit starting values.
        /// </summary>
        public FormOption()
        {
            // The first form created from a fresh setting gets number 1, not 0.
            FormSerialNo = 1;
            // The total in the form list is shown unless it is turned off later.
            ShowFormTotal = true;
        }

        /// <summary>新規帳票の日付の既定(今日、または最後に作った帳票の日付)</summary>
        public DefaultFormDate DefaultFormDate { get; set; }

        /// <summary>金額計算の端数処理</summary>
        public FractionHandling BasicFractionHandling { get; set; }

        /// <summary>消費税の端数処理</summary>
        public FractionHandling TaxFractionHandling { get; set; }

        /// <summary>日付の表示に使う元号</summary>
        public Era Era { get; set; }

        /// <summary>新規帳票の税計算区分</summary>
        public TaxCounting DefaultTaxCounting { get; set; }

        /// <summary>次の帳票番号</summary>
        public int FormSerialNo { get; set; }

        /// <summary>帳票の保存時に得意先を台帳に登録する</summary>
        public bool CustomerAutoSave { get; set; }

        /// <summary>帳票の保存時に商品を台帳に登録する</summary>
        public bool ProductAutoSave { get; set; }

        /// <summary>消費税の警告を表示する</summary>
        public bool ShowTaxWarning { get; set; }

        /// <summary>帳票一覧に合計を表示する</summary>
        public bool ShowFormTotal { get; set; }

        /// <summary>印刷プレビューのページ数</summary>
        public PrintPreviewPageCount PrintPreviewPageCount { get; set; }

        /// <summary>単価を税区分ごとに計算する</summary>
        public bool CalcUnitPriceByTaxClass { get; set; }

        /// <summary>納品書・請求書を税率ごとに印字する</summary>
        public bool PrintByTaxRate_DeliveryInvoice { get; set; }

        /// <summary>請求明細書を税率ごとに印字する</summary>
        public bool PrintByTaxRate_Detailed { get; set; }

        /// <summary>請求明細書を税率ごとに印字するときの税計算区分</summary>
        public TaxCounting PrintByTaxRate_DetailedTaxCounting { get; set; }
    }
}
