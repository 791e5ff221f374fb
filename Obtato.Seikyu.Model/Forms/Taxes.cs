using System;

namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// 商品の税区分。
    /// </summary>
    [Serializable]
    public class TaxType
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
        public int OrderNo { get; set; }
        public bool CanChange { get; set; }
        public bool Deleted { get; set; }
    }

    /// <summary>
    /// 税率区分。税率と軽減税率かどうか(ReductionType 1 が軽減)を持つ。
    /// </summary>
    [Serializable]
    public class TaxRateType
    {
        public Guid ID { get; set; }
        public Guid TaxTypeID { get; set; }
        public decimal TaxRate { get; set; }
        public int ReductionType { get; set; }
        /// <summary>表示順</summary>
        public int OrderNo { get; set; }
        /// <summary>選択肢に出すかどうか</summary>
        public bool Visibility { get; set; }
        /// <summary>この税率の適用開始日</summary>
        public DateTime FromDate { get; set; }
    }
}
