/*
 * Reports progress through the version 11 to 13 conversion: the event argument names the current
 * step, and the helper turns a step into display text and a 1-based position.
 */
using System;

namespace Obtato.Seikyu.PresentationCore.DataConvert
{
    /// <summary>
    /// バージョン 11 から 13 への変換の手順。値の並びが変換の順序。
    /// </summary>
    public enum ConvertingTarget11To13
    {

    }

    /// <summary>
    /// バージョン 11 のデータを変換しているときの進捗の引数。
    /// </summary>
    public class Converting11EventArgs : EventArgs
    {
        public Converting11EventArgs(ConvertingTarget11To13 target)
        {
            ConvertingTarget11To13 = target;
        }

        /// <summary>変換中の手順。</summary>
        public ConvertingTarget11To13 ConvertingTarget11To13 { get; private set; }

        /// <summary>変換元のバージョン。</summary>
        public string SeikyuMajorVersion
        {
            get { return "11"; }
        }

        /// <summary>手順の総数。</summary>
        public int MaxConvertNumber
        {
            // The enum declares no members, so this is 0.
            get { return ConvertingTargetOrder.Count<ConvertingTarget11To13>(); }
        }
    }

    /// <summary>
    /// <see cref="ConvertingTarget11To13"/> の表示名と順番。
    /// </summary>
    public static class ConvertingTarget11To13Helper
    {
        /// <summary>手順の表示名。</summary>
        public static string ToDisplay(ConvertingTarget11To13 target)
        {
            // No display names are defined, so this shows the ToString text, for example "0" for a
            // default value.
            return target.ToString();
        }

        /// <summary>手順の順番（1 から）。</summary>
        public static int ToNumber(ConvertingTarget11To13 target)
        {
            // With no members declared, every value gives 0.
            return ConvertingTargetOrder.Number(target);
        }
    }
}
