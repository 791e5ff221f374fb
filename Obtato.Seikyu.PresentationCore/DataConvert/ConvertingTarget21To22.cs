/*
 * Reports progress through the version 21 to 22 conversion, which has a single layout step. The
 * event argument carries that step and the total, and the helper gives its display text and
 * position.
 */
using System;

namespace Obtato.Seikyu.PresentationCore.DataConvert
{
    /// <summary>
    /// バージョン 21 から 22 への変換の手順。値の並びが変換の順序。
    /// </summary>
    public enum ConvertingTarget21To22
    {
        /// <summary>レイアウト。</summary>
        LayoutTemplate,
    }

    /// <summary>
    /// バージョン 21 のデータを変換しているときの進捗の引数。
    /// </summary>
    public class Converting21EventArgs : EventArgs
    {
        public Converting21EventArgs(ConvertingTarget21To22 target)
        {
            ConvertingTarget21To22 = target;
        }

        /// <summary>変換中の手順。</summary>
        public ConvertingTarget21To22 ConvertingTarget21To22 { get; private set; }

        /// <summary>変換元のバージョン。</summary>
        public string SeikyuMajorVersion
        {
            get { return "21"; }
        }

        /// <summary>手順の総数。</summary>
        public int MaxConvertNumber
        {
            // There is one member, so this is 1.
            get { return ConvertingTargetOrder.Count<ConvertingTarget21To22>(); }
        }
    }

    /// <summary>
    /// <see cref="ConvertingTarget21To22"/> の表示名と順番。
    /// </summary>
    public static class ConvertingTarget21To22Helper
    {
        /// <summary>手順の表示名。</summary>
        public static string ToDisplay(ConvertingTarget21To22 target)
        {
            // LayoutTemplate shows as レイアウト; any other value shows as its ToString text.
            switch (target)
            {
                case ConvertingTarget21To22.LayoutTemplate:
                    return "レイアウト";
                default:
                    return target.ToString();
            }
        }

        /// <summary>手順の順番（1 から）。</summary>
        public static int ToNumber(ConvertingTarget21To22 target)
        {
            // LayoutTemplate gives 1; undefined values give 0.
            return ConvertingTargetOrder.Number(target);
        }
    }
}
