/*
 * Orders TaxTypeListItem objects by ascending OrderNo, so 1 sorts before 2; a pair where either
 * value is not a TaxTypeListItem counts as equal.
 */
using System.Collections;

namespace Obtato.Seikyu.Presentation.List.ProductList
{
    /// <summary>
    /// 消費税区分比較クラス
    /// </summary>
    public class TaxClassCompare : IComparer
    {
        /// <summary>
        /// 消費税区分比較
        /// </summary>
        /// <param name="x">比較値x</param>
        /// <param name="y">比較値y</param>
        /// <returns></returns>
        public int Compare(object x, object y)
        {
            // Returning 0 here also covers null, since is gives false for null.
            if (!(x is TaxTypeListItem) || !(y is TaxTypeListItem)) { return 0; }

            TaxTypeListItem itemx = x as TaxTypeListItem;
            TaxTypeListItem itemy = y as TaxTypeListItem;

            if (itemx.OrderNo > itemy.OrderNo) { return 1; }
            if (itemx.OrderNo < itemy.OrderNo) { return -1; }

            return 0;
        }
    }
}
