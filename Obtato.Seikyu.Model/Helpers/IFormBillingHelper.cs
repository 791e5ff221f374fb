using System;
using System.Collections.Generic;
using System.Linq;

namespace Obtato.Seikyu.Model.Helpers
{
    public static class IFormBillingHelper
    {
        /// <summary>
        /// 明細の消費税額を計算する。
        /// 非課税(exemptionTypeID)以外の通常明細を税率ごとに合計し、税率ごとに端数処理して足す。
        /// 外税: 合計 × 税率 / 100。内税: 合計 - 合計 / (1 + 税率 / 100)。
        /// 外税で消費税の明細行があるときは、計算せずその行の金額の合計を消費税額とする。
        /// 請求明細書作成時に計算する外税と対象外は ArgumentException。
        /// </summary>
        public static decimal CalcConsumptionTax(IEnumerable<FormItem> formItems, FractionHandling taxFractionHandling, TaxCounting taxCounting, Func<Guid, decimal> taxRate, Guid exemptionTypeID)
        {
            if (formItems == null)
            {
                throw new ArgumentNullException("formItems");
            }
            if (taxCounting != TaxCounting.TaxIncluded && taxCounting != TaxCounting.TaxExcluded)
            {
                throw new ArgumentException(taxCounting.ToString(), "taxCounting");
            }

            if (taxCounting == TaxCounting.TaxExcluded && formItems.Any(x => x.ItemType == ItemType.BillTax))
            {
                return formItems.Where(x => x.ItemType == ItemType.BillTax).Sum(x => x.Price ?? 0);
            }

            var groupedFormItems = formItems
                .Where(x => x.ItemType == ItemType.Product && x.TaxRateTypeID != exemptionTypeID)
                .GroupBy(x => taxRate(x.TaxRateTypeID))
                .Select(g => new { TaxRate = g.Key, Price = g.Sum(x => x.Price ?? 0) });

            decimal ret = 0;
            foreach (var group in groupedFormItems)
            {
                var tax = taxCounting == TaxCounting.TaxExcluded
                    ? group.Price * group.TaxRate / 100
                    : group.Price - group.Price / ((group.TaxRate / 100) + 1);
                ret += taxFractionHandling.Round(tax);
            }
            return ret;
        }
    }
}
