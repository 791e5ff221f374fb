/*
 * Recomputes a line item's amount as unit price times quantity, rounded with the given fraction
 * handling.
 */
using System;
using Obtato.Seikyu.Converter.Seikyu18.Model.Helpers;

namespace Obtato.Seikyu.Converter.Seikyu18.Model.Helpers
{
    public static class FormItemBaseHelper
    {
        /// <summary>
        /// FormItemBaseの１行の金額を計算します
        /// </summary>
        /// <param name="item"></param>
        public static bool RefreshPrice(this FormItemBase item, FractionHandling fraction)
        {
            // Missing input clears Price yet reports success.
            if (item.Each == null || item.Quantity == null)
            {
                item.Price = null;
                return true;
            }

            var price = NumberHelper.Round(fraction, item.Each.Value * item.Quantity.Value);
            // One billion or more is refused: false is returned and the existing Price stays
            // untouched.
            if (price >= 1000000000m)
                return false;

            item.Price = price;
            return true;
        }
    }
}
