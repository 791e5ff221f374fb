/*
 * Works out the money totals of billing forms: the carry-over and this-period total, the item
 * list, and the consumption tax summed per tax rate.
 */
namespace Obtato.Seikyu.Converter.Seikyu20.Model.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class IFormBillingHelper
    {
        /// <summary>
        /// Example: PrevTotal 5,000, PaidMoney null and Total 3,000 give CarryOver 5,000 and
        /// ThisTotal 8,000. When both PrevTotal and PaidMoney are null, CarryOver is null and
        /// ThisTotal equals Total, or 0.
        /// </summary>
        public static void RefreshSummaryMoney(this FormBillingBase item)
        {
            if (item.PrevTotal == null && item.PaidMoney == null)
            {
                item.CarryOver = null;
            }
            else
            {
                item.CarryOver = (item.PrevTotal ?? 0) - (item.PaidMoney ?? 0);
            }
            var carryOver = item.CarryOver ?? 0;
            var total = item.Total ?? 0;
            item.ThisTotal = carryOver + total;
        }

        /// <summary>
        /// Billing types other than the two item-bearing forms give an empty sequence, not null.
        /// </summary>
        public static IEnumerable<FormItemBase> GetBaseItems(this FormBillingBase billing)
        {
            if (billing is FormQuoteDeliveryInvoice)
            {
                return ((FormQuoteDeliveryInvoice)billing).Items.Cast<FormItemBase>();
            }

            if (billing is FormDetailed)
            {
                return ((FormDetailed)billing).Items.Cast<FormItemBase>();
            }

            return new FormItemBase[0].AsEnumerable();
        }

        // 消費税額計算
        public static decimal CalcConsumptionTax(IEnumerable<FormItem> formItems, FractionHandling taxFractionHandling, TaxCounting taxCounting, Func<Guid, decimal> taxRate, Guid exemptionTypeID)
        {
            if (formItems == null)
            {
                throw new ArgumentNullException("formItems");
            }
            if (taxCounting == TaxCounting.Undefined || taxCounting == TaxCounting.ExcludedDetailed)
            {
                throw new ArgumentException();
            }
            decimal ret = 0;
            // With Excluded counting, explicit tax items take over: their prices are summed and
            // returned as the tax, and no rates are applied.
            if (taxCounting == TaxCounting.Excluded)
            {
                var item = formItems.Any(x => x.ItemType == ItemType.Tax);
                if (item)
                {
                    return formItems.Where(x => x.ItemType == ItemType.Tax).Select(x => x.Price ?? 0).Sum();
                }
            }

            // Groups normal, non-exempt items by their resolved rate and sums the prices. Tax
            // items and other item types are left out. The query is lazy, so taxRate is called
            // while the loop runs.
            var groupedFormItems = formItems.Where(formItem =>
                        // 非課税は課税対象額の合計に含めない
                        formItem.ItemType == ItemType.Normal && formItem.TaxRateTypeID != exemptionTypeID)
                    // 税率ごとに合計する。
                    .GroupBy(formItem => taxRate.Invoke(formItem.TaxRateTypeID)).Select(groupedFormItem =>
                        new
                        {
                            TaxRate = groupedFormItem.Key,
                            Price = groupedFormItem.Sum(x => x.Price ?? 0),
                        });

            try
            {
                foreach (var groupedFormItem in groupedFormItems)
                {
                    // Each rate group is rounded on its own. Excluded: 1,000 at 10 gives 100.
                    // Included: 1,100 − 1,100 / 1.1 gives 100.
                    ret += taxCounting == TaxCounting.Excluded ? (groupedFormItem.Price * groupedFormItem.TaxRate / 100).Round(taxFractionHandling) : (groupedFormItem.Price - (groupedFormItem.Price / ((groupedFormItem.TaxRate / 100) + 1))).Round(taxFractionHandling);
                }
            }
            catch
            {
                // デバッグできるように再throwする
                throw;
            }
            return ret;
        }
    }
}
