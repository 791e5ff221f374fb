using System;

namespace Obtato.Seikyu.Presentation.FormList.Common
{
    /// <summary>
    /// 税率ごとに集計した金額と消費税額。
    /// </summary>
    public class TallyTaxRate
    {
        public TallyTaxRate(Guid taxRateType, decimal taxRate, int reductionType, decimal price)
        {
            TaxRateType = taxRateType;
            TaxRate = taxRate;
            ReductionType = reductionType;
            Price = price;
        }

        /// <summary>税率区分の ID</summary>
        public Guid TaxRateType { get; private set; }
        public decimal TaxRate { get; private set; }
        public int ReductionType { get; private set; }
        public decimal Price { get; set; }
        public decimal ConsumptionTax { get; set; }
    }
}
