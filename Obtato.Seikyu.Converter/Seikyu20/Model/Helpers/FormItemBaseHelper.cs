/*
 * Recomputes an item's amount from its unit price and quantity, with rounding, and leaves the
 * amount untouched when the result is too large.
 */
namespace Obtato.Seikyu.Converter.Seikyu20.Model.Helpers
{
    using System;

    public static class FormItemBaseHelper
    {
        /// <summary>
        /// 単価と数量で金額を更新する。その値が1,000,000,000以上になる場合は更新しない。
        /// </summary>
        /// <param name="item">更新対象</param>
        /// <returns>更新したならばtrue</returns>
        public static bool RefreshPrice(this FormItemBase item, FractionHandling fraction)
        {
            // A missing unit price or quantity clears the amount and still reports success.
            if (item.Each == null || item.Quantity == null)
            {
                item.Price = null;
                return true;
            }
            var value = (item.Each.Value * item.Quantity.Value).Round(fraction);
            // The comparison uses the rounded value. For example, 1,000 × 1,000,000 =
            // 1,000,000,000 is rejected and returns false, with Price unchanged.
            if (value >= 1000000000)
            {
                return false;
            }
            item.Price = value;
            return true;
        }
    }
}
