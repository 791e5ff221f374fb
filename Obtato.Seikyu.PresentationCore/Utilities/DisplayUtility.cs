/*
 * Formats a tax rate for display, adding the reduced-rate prefix when the reduction value equals
 * 1.
 */
using System;
using System.Globalization;

namespace Obtato.Seikyu.PresentationCore.Utilities
{
    /// <summary>
    /// 画面表示用の文字列を作る。
    /// </summary>
    public static class DisplayUtility
    {
        /// <summary>軽減税率を表す区分の値。</summary>
        private const int ReducedTaxRate = 1;

        /// <summary>
        /// 税率の表示文字列を作る。例: 10 → "10%"、軽減の 8 → "軽減8%"。
        /// </summary>
        /// <param name="taxRate">税率（百分率の数値）。</param>
        /// <param name="reductionType">軽減税率区分（0: 通常、1: 軽減）。</param>
        public static string TaxRateToDisplay(decimal taxRate, object reductionType)
        {
            // The invariant culture keeps the decimal point as ".", and "0.##" drops trailing
            // zeros: 10.00 gives "10%" and 8.5 gives "8.5%".
            var rate = taxRate.ToString("0.##", CultureInfo.InvariantCulture) + "%";
            // A null reduction value counts as normal; a value that Convert.ToInt32 cannot convert
            // throws.
            var isReduced = reductionType != null && Convert.ToInt32(reductionType, CultureInfo.InvariantCulture) == ReducedTaxRate;
            return isReduced ? "軽減" + rate : rate;
        }
    }
}
