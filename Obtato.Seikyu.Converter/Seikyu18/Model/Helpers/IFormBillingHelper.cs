/*
 * Keeps a billing form's carry-over and amount due in step with its totals, lists its line items,
 * and computes consumption tax from line items. RefreshSummaryMoney only reads PrevTotal,
 * PaidMoney and Total and writes CarryOver and ThisTotal, so Total must be current before it is
 * called. CalcConsumptionTax is static and works on any FormItem sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obtato.Seikyu.Converter.Seikyu18.Model;

namespace Obtato.Seikyu.Converter.Seikyu18.Model.Helpers
{
    public static class IFormBillingHelper
    {
        /// <summary>
        /// 請求書が持つ請求金額集計の値を更新します。
        /// </summary>
        /// <remarks>
        /// 使用箇所:
        ///   ・請求書の明細を変更した
        ///   ・請求書の消費税を変更した
        ///   ↑では請求書固有の項目のみ変更でき、前請求額、入金額はUI上で、直接変更できないため
        ///     上記のケースでは前請求額、入金額を変更しない
        ///   
        ///   ・請求書の前請求、入金額を変更した
        ///   ↑ではこのメソッドを使用しない
        /// </remarks>
        /// <param name="item"></param>
        public static void RefreshSummaryMoney(this FormBillingBase item)
        {
            decimal prevCarryOver;

            // CarryOver is null only when both inputs are null; otherwise a missing one counts as
            // zero. Example: PrevTotal 10000, PaidMoney 8000 and Total 5000 give CarryOver 2000
            // and ThisTotal 7000.
            if (item.PrevTotal == null && item.PaidMoney == null)
                item.CarryOver = null;
            else
                item.CarryOver = (item.PrevTotal ?? 0) - (item.PaidMoney ?? 0);

            prevCarryOver = item.CarryOver ?? 0;

            var currentTotal = item.Total ?? 0;  // 当月請求額

            item.ThisTotal = prevCarryOver + currentTotal;   // ご請求額
        }

        /// <summary>
        /// FormBillingBase型で渡された請求書にもとづき、(Deliery)Invoiceには請求書の、
        /// Detailedには明細のリストを返します。
        /// </summary>
        public static IEnumerable<FormItemBase> GetBaseItems(this FormBillingBase billing)
        {
            // Any other billing type yields an empty sequence rather than null.
            if (billing is FormQuoteDeliveryInvoice)
            {
                return ((FormQuoteDeliveryInvoice)billing).Items.Cast<FormItemBase>();
            }
            else if (billing is FormDetailed)
            {
                return ((FormDetailed)billing).Items.Cast<FormItemBase>();
            }
            return Enumerable.Empty<FormItemBase>();
        }

        /// <summary>
        /// 消費税を計算します
        /// </summary>
        /// <param name="formItems"></param>
        /// <param name="taxFractionHandling"></param>
        /// <param name="taxCounting"></param>
        /// <returns></returns>
        public static decimal CalcConsumptionTax(IEnumerable<FormItem> formItems, FractionHandling taxFractionHandling, TaxCounting taxCounting)
        {
            if (formItems == null)
                throw new ArgumentNullException("formItems");

            if (taxCounting == TaxCounting.Undefined || taxCounting == TaxCounting.ExcludedDetailed)
                throw new ArgumentException();

            var totalTax = 0m;

            // With Excluded counting, explicit Tax lines take priority: their prices are summed
            // and no rate is applied.
            if (taxCounting == TaxCounting.Excluded)
            {
                // 税記載が含まれている場合は最優先
                if (formItems.Any(x => x.ItemType == ItemType.Tax))
                {
                    return formItems.Where(x => x.ItemType == ItemType.Tax).Select(x => x.Price ?? 0).Sum();
                }
            }

            // Only Normal items with a non-zero rate are taxed, grouped by rate so rounding
            // happens once per rate instead of once per line.
            var formItemGroup = formItems
                .Where(formItem => formItem.ItemType == ItemType.Normal && formItem.TaxRate != null && formItem.TaxRate != 0)
                .GroupBy(formItem => formItem.TaxRate).Select( groupedFormItem => {
                    return new
                    {
                        TaxRate = groupedFormItem.Key ?? 0,
                        Price = groupedFormItem.Sum(x => x.Price ?? 0)
                    };
                });

            try
            {
                foreach (var group in formItemGroup)
                {
                    // TaxRate is a percentage. Excluded adds rate percent of the group sum; any
                    // other accepted counting treats the sum as tax-inclusive and takes out the
                    // part above sum / (1 + rate / 100). Example at rate 10: excluded 1000 gives
                    // 100, inclusive 1100 gives 1100 - 1000 = 100.
                    totalTax += taxCounting == TaxCounting.Excluded
                       ? NumberHelper.Round(taxFractionHandling, group.Price * group.TaxRate / 100)
                       : NumberHelper.Round(taxFractionHandling, group.Price - group.Price / (1 + group.TaxRate / 100));
                }
            }
            catch(Exception ex)
            {
                throw;
            }

            return totalTax;
        }
    }
}
