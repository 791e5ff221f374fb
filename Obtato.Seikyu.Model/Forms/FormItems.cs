/*
 * Line-item models: FormItemBase carries the product, quantity, price and tax-rate fields every
 * row has, and the two subclasses tie a row to the kind of form it belongs to.
 */
using System;

namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// 帳票の明細行の基底クラス。
    /// </summary>
    [Serializable]
    public abstract class FormItemBase
    {
        public ItemType ItemType { get; set; }
        public string ProductCode { get; set; }
        public string ProductName { get; set; }
        public string Unit { get; set; }
        public decimal? Each { get; set; }
        public decimal? Quantity { get; set; }
        public decimal? Price { get; set; }
        public string Note { get; set; }
        /// <summary>税率区分の ID。税率を持たない行は Guid.Empty</summary>
        public Guid TaxRateTypeID { get; set; }
    }

    /// <summary>
    /// 見積書・納品書・請求書の明細行。
    /// </summary>
    [Serializable]
    public class FormItem : FormItemBase
    {
    }

    /// <summary>
    /// 請求明細書の明細行。元の伝票の番号と日付、行ごとの消費税の計算方法を持つ。
    /// </summary>
    [Serializable]
    public class FormDetailedItem : FormItemBase
    {
        /// <summary>
        /// Each detailed row keeps its source slip's number and date and its own tax counting,
        /// since FormDetailed has no form-level TaxCounting.
        /// </summary>
        public int? FormNo { get; set; }
        public DateTime? FormDate { get; set; }
        public TaxCounting TaxCounting { get; set; }
    }
}
