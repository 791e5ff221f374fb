/*
 * Maps the three TaxCounting values to Japanese labels, where ExcludedDetailed's label carries a
 * parenthetical note that sets it apart from Excluded. Any other value throws
 * NotSupportedException naming it.
 */
using System;

namespace Obtato.Seikyu.Converter.Seikyu20.Model.Helpers
{
    public static class TaxCountingHelper
    {
        public static string ToDisplayString(this TaxCounting tax)
        {
            switch (tax)
            {
                case TaxCounting.Included:
                    return "内税";
                case TaxCounting.Excluded:
                    return "外税";
                case TaxCounting.ExcludedDetailed:
                    return "外税(請求明細書作成時に計算)";
                default:
                    throw new NotSupportedException(tax.ToString());
            }
        }
    }
}
