/*
 * Reports progress through the version 14 to 15 conversion: the event argument holds the current
 * step, and the helper gives the step's display text and its 1-based position.
 */
using System;

namespace Obtato.Seikyu.PresentationCore.DataConvert
{
    /// <summary>
    /// バージョン 14 から 15 への変換の手順。値の並びが変換の順序。
    /// </summary>
    public enum ConvertingTarget14To15
    {

    }

    /// <summary>
    /// バージョン 14 のデータを変換しているときの進捗の引数。
    /// </summary>
    public class Converting14EventArgs : EventArgs
    {
        public Converting14EventArgs(ConvertingTarget14To15 target)
        {
            ConvertingTarget14To15 = target;
        }

        /// <summary>変換中の手順。</summary>
        public ConvertingTarget14To15 ConvertingTarget14To15 { get; private set; }

        /// <summary>変換元のバージョン。</summary>
        public string SeikyuMajorVersion
        {
            get { return "14"; }
        }

        /// <summary>手順の総数。</summary>
        public int MaxConvertNumber
        {
            // The enum is empty, so the total is 0.
            get { return ConvertingTargetOrder.Count<ConvertingTarget14To15>(); }
        }
    }

    /// <summary>
    /// <see cref="ConvertingTarget14To15"/> の表示名と順番。
    /// </summary>
    public static class ConvertingTarget14To15Helper
    {
        /// <summary>手順の表示名。</summary>
        public static string ToDisplay(ConvertingTarget14To15 target)
        {
            // With no display names defined, the default value shows as "0".
            return target.ToString();
        }

        /// <summary>手順の順番（1 から）。</summary>
        public static int ToNumber(ConvertingTarget14To15 target)
        {
            // Every value returns 0, since no member matches.
            return ConvertingTargetOrder.Number(target);
        }
    }
}
