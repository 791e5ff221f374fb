/*
 * Caps a usage count at one million and checks that a rating lies between 1 and 5.
 */
using System;
using System.Linq;
using Obtato.Seikyu.Converter.Seikyu18.Model;

namespace Obtato.Seikyu.Converter.Seikyu18.Model.Helpers
{
    public static class IFrecencyHelper
    {
        /// <summary>
        /// UsedCountにおいて上限を設けた場合の値を得ます。
        /// </summary>
        public static int TameUsedCount(this IFrecency frecency)
        {
            return Math.Min(frecency.UsedCount, 1000000);
        }

        /// <summary>
        /// Zero, meaning no rating given, and anything above 5 fail.
        /// </summary>
        public static bool ValidateRating(this IFrecencyWithRating frecency)
        {
            // 0 は指定されていない
            return frecency.Rating >= 1 && frecency.Rating <= 5;
        }
    }
}
