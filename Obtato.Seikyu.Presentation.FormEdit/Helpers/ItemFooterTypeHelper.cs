/*
 * Maps each item footer type to its Japanese footer label; None gives an empty string.
 */
using System;

using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.Presentation.FormEdit.Helpers
{
    public static class ItemFooterTypeHelper
    {
        public static string ToDisplayString(this ItemFooterType itemFooterType)
        {
            switch (itemFooterType)
            {
                case ItemFooterType.None:
                    return string.Empty;
                case ItemFooterType.TotalWdTax:
                    return "税抜額";
                case ItemFooterType.ConsumptionTax:
                    return "消費税額";
                case ItemFooterType.TotalTax:
                    return "源泉徴収税額";
                // An unknown value throws, unlike FormatChangeItemTypeHelper, which returns null.
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
