/*
 * Derives step totals and 1-based step positions from any conversion-step enum.
 */
using System;

namespace Obtato.Seikyu.PresentationCore.DataConvert
{
    /// <summary>
    /// 変換手順の列挙値から、順番と総数を求める。
    /// </summary>
    internal static class ConvertingTargetOrder
    {
        /// <summary>手順の総数。</summary>
        public static int Count<T>() where T : struct
        {
            return Enum.GetValues(typeof(T)).Length;
        }

        /// <summary>手順の順番（1 から）。定義に無い値は 0。</summary>
        public static int Number<T>(T target) where T : struct
        {
            // GetValues orders members by value, which is declaration order here. A missing value
            // gives index -1, so the result is 0.
            var index = Array.IndexOf(Enum.GetValues(typeof(T)), target);
            return index + 1;
        }
    }
}
