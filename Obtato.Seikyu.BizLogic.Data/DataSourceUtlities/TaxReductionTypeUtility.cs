/*
 * Turns a tax application classification and two entered numbers into a tax rate, joining them as
 * integer and fraction digits only for the Others classification.
 */
using System;
using System.Globalization;
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.BizLogic.Data.DataSourceUtlities
{
    /// <summary>
    /// 税の適用区分と入力された値から税率を求めます。
    /// </summary>
    public static class TaxReductionTypeUtility
    {
        /// <summary>
        /// 税率を返します。その他の税率は lhs を整数部、rhs を小数部とした値 (8 と 5 なら 8.5)、
        /// それ以外は lhs の値です。値がなければ 0。
        /// </summary>
        public static decimal DecimalPointValue(TaxApplicationClassification classification, decimal? lhs, decimal? rhs)
        {
            if (classification != TaxApplicationClassification.Others)
            {
                return lhs ?? 0;
            }
            var integerPart = lhs ?? 0;
            // A missing or zero fraction returns lhs as it is, without truncation.
            if (!rhs.HasValue || rhs.Value == 0)
            {
                return integerPart;
            }
            // Builds the text "integer.fraction" in invariant culture and parses it back. For
            // example, 8 and 25 give 8.25, and 8.7 and 5 give 8.5, since both parts are truncated
            // and the sign of rhs is dropped.
            return decimal.Parse(
                decimal.Truncate(integerPart).ToString(CultureInfo.InvariantCulture) + "." + decimal.Truncate(Math.Abs(rhs.Value)).ToString(CultureInfo.InvariantCulture),
                CultureInfo.InvariantCulture);
        }
    }
}
