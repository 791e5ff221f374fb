/*
 * Reports progress through the version 15.1 to 16 conversion, which has one step, LayoutTemplate.
 * The event argument carries the current step, and the helper maps a step to its display text and
 * its position.
 */
using System;

namespace Obtato.Seikyu.PresentationCore.DataConvert
{
    /// <summary>
    /// バージョン 15.1 から 16 への変換の手順。値の並びが変換の順序。
    /// </summary>
    public enum ConvertingTarget151To16
    {
        /// <summary>レイアウト。</summary>
        LayoutTemplate,
    }

    /// <summary>
    /// バージョン 15.1 のデータを変換しているときの進捗の引数。
    /// </summary>
    public class Converting151EventArgs : EventArgs
    {
        public Converting151EventArgs(ConvertingTarget151To16 target)
        {
            ConvertingTarget151To16 = target;
        }

        /// <summary>変換中の手順。</summary>
        public ConvertingTarget151To16 ConvertingTarget151To16 { get; private set; }

        /// <summary>変換元のバージョン。</summary>
        public string SeikyuMajorVersion
        {
            // The source version is a string, so the point release "15.1" is carried exactly as
            // written.
            get { return "15.1"; }
        }

        /// <summary>手順の総数。</summary>
        public int MaxConvertNumber
        {
            // The enum has one member, so this is 1.
            get { return ConvertingTargetOrder.Count<ConvertingTarget151To16>(); }
        }
    }

    /// <summary>
    /// <see cref="ConvertingTarget151To16"/> の表示名と順番。
    /// </summary>
    public static class ConvertingTarget151To16Helper
    {
        /// <summary>手順の表示名。</summary>
        public static string ToDisplay(ConvertingTarget151To16 target)
        {
            // A value outside the enum, such as one cast from 5, falls to the default and shows as
            // "5".
            switch (target)
            {
                case ConvertingTarget151To16.LayoutTemplate:
                    return "レイアウト";
                default:
                    return target.ToString();
            }
        }

        /// <summary>手順の順番（1 から）。</summary>
        public static int ToNumber(ConvertingTarget151To16 target)
        {
            // LayoutTemplate gives 1, and any other value gives 0.
            return ConvertingTargetOrder.Number(target);
        }
    }
}
