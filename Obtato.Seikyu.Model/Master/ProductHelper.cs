/*
 * Supplies stateless helpers for product lookup screens: display unit prices chosen by tax
 * counting mode, and loose text and price matching for searches. Both public CalucDisplayPrice
 * overloads unpack the two optional prices and share one private routine, so Product and
 * ProductInfo are always priced the same way. Text matching uses Japanese culture comparison, and
 * price matching normalizes full-width input through ToHalfWidth before parsing.
 */
using System;
using System.Globalization;
using Obtato.Seikyu.Model.Helpers;

namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// 商品の表示単価の計算と、あいまい検索の照合。
    /// </summary>
    public static class ProductHelper
    {
        /// <summary>あいまい検索の比較方法(大文字小文字、ひらがなカタカナ、全角半角を区別しない)</summary>
        private const CompareOptions FuzzyCompareOptions = CompareOptions.IgnoreCase | CompareOptions.IgnoreKanaType | CompareOptions.IgnoreWidth;

        /// <summary>
        /// 税計算区分に合わせた表示単価を計算します。
        /// 内税なら税込単価、それ以外は税抜単価を表示し、その単価が登録されていなければもう一方の単価から
        /// 税率で計算して端数処理します。どちらの単価もなければ null。
        /// </summary>
        /// <param name="product">商品</param>
        /// <param name="taxCounting">税計算区分</param>
        /// <param name="fractionHandling">端数処理</param>
        /// <param name="taxRate">税率(%)</param>
        public static decimal? CalucDisplayPrice(Product product, TaxCounting taxCounting, FractionHandling fractionHandling, decimal taxRate)
        {
            // The product must not be null, since its fields are read directly.
            return CalucDisplayPrice(product.EachWithTax, product.EachWithoutTax, taxCounting, fractionHandling, taxRate);
        }

        /// <summary>
        /// 税計算区分に合わせた表示単価を計算します(商品情報から)。
        /// </summary>
        public static decimal? CalucDisplayPrice(ProductInfo product, TaxCounting taxCounting, FractionHandling fractionHandling, decimal taxRate)
        {
            return CalucDisplayPrice(product.EachWithTax, product.EachWithoutTax, taxCounting, fractionHandling, taxRate);
        }

        /// <summary>
        /// 文字列があいまい検索の条件を含むかどうか。条件が空ならすべて一致します。
        /// </summary>
        /// <param name="target">対象</param>
        /// <param name="criteria">条件</param>
        public static bool IsMatchString(string target, string criteria)
        {
            // An empty condition matches every value, including a null target.
            if (string.IsNullOrEmpty(criteria))
            {
                return true;
            }
            if (target == null)
            {
                return false;
            }

            var compareInfo = CultureInfo.GetCultureInfo("ja-JP").CompareInfo;
            // Example: the criteria "ｱｲｳ" is found in "あいうえお" because kana type and width are
            // ignored.
            return compareInfo.IndexOf(target, criteria, FuzzyCompareOptions) >= 0;
        }

        /// <summary>
        /// 単価が検索文字列の金額と等しいかどうか。検索文字列は全角数字、桁区切り、円記号を許します。
        /// 金額として読めない文字列と、単価のないものは一致しません。
        /// </summary>
        /// <param name="price">単価</param>
        /// <param name="searchText">検索文字列</param>
        public static bool IsMatchPrice(decimal? price, string searchText)
        {
            if (price == null || string.IsNullOrEmpty(searchText))
            {
                return false;
            }

            // Example: "￥１，０００" becomes "¥1,000" after ToHalfWidth and then "1000"; a backslash is
            // stripped as well.
            var text = ToHalfWidth(searchText).Replace(",", string.Empty).Replace("¥", string.Empty).Replace("\\", string.Empty).Trim();
            decimal value;
            // Only a leading sign and a decimal point are allowed, so exponents, inner spaces or
            // leftover letters make the parse fail and the price not match.
            if (!decimal.TryParse(text, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out value))
            {
                return false;
            }

            // Decimal equality ignores scale, so "1000.00" matches a price of 1000.
            return price.Value == value;
        }

        private static decimal? CalucDisplayPrice(decimal? eachWithTax, decimal? eachWithoutTax, TaxCounting taxCounting, FractionHandling fractionHandling, decimal taxRate)
        {
            // Any mode other than TaxIncluded falls through to the tax-excluded branch below.
            if (taxCounting == TaxCounting.TaxIncluded)
            {
                if (eachWithTax.HasValue)
                {
                    return eachWithTax;
                }
                if (eachWithoutTax.HasValue)
                {
                    // Example: 1000 without tax at 10% gives 1000 × 110 / 100 = 1100 before
                    // NumberHelper.Round applies the fraction handling.
                    return NumberHelper.Round(fractionHandling, eachWithoutTax.Value * (100 + taxRate) / 100);
                }
                return null;
            }

            if (eachWithoutTax.HasValue)
            {
                return eachWithoutTax;
            }
            if (eachWithTax.HasValue)
            {
                // Example: 1100 with tax at 10% gives 1100 × 100 / 110 = 1000; 980 at 8% gives
                // about 907.41, which is then passed to NumberHelper.Round.
                return NumberHelper.Round(fractionHandling, eachWithTax.Value * 100 / (100 + taxRate));
            }
            return null;
        }

        /// <summary>
        /// 全角の英数記号を半角にします。
        /// </summary>
        private static string ToHalfWidth(string text)
        {
            var chars = text.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                var c = chars[i];
                // The full-width block from '！' to '～' lines up with ASCII '!' to '~', so one
                // fixed offset converts each, for example '１' to '1'.
                if (c >= '！' && c <= '～')
                {
                    chars[i] = (char)(c - '！' + '!');
                }
                else if (c == '　')
                {
                    chars[i] = ' ';
                }
                else if (c == '￥')
                {
                    // The full-width yen sign sits outside that block and is mapped separately so
                    // the caller's ¥ removal catches it.
                    chars[i] = '¥';
                }
            }
            return new string(chars);
        }
    }
}
