/*
 * Reports progress through the version 13 to 14 conversion: the event argument carries the current
 * step, and the helper supplies that step's display text and 1-based position.
 */
using System;

namespace Obtato.Seikyu.PresentationCore.DataConvert
{
    /// <summary>
    /// バージョン 13 から 14 への変換の手順。値の並びが変換の順序。
    /// </summary>
    public enum ConvertingTarget13To14
    {

    }

    /// <summary>
    /// バージョン 13 のデータを変換しているときの進捗の引数。
    /// </summary>
    public class Converting13EventArgs : EventArgs
    {
        public Converting13EventArgs(ConvertingTarget13To14 target)
        {
            ConvertingTarget13To14 = target;
        }

        /// <summary>変換中の手順。</summary>
        public ConvertingTarget13To14 ConvertingTarget13To14 { get; private set; }

        /// <summary>変換元のバージョン。</summary>
        public string SeikyuMajorVersion
        {
            get { return "13"; }
        }

        /// <summary>手順の総数。</summary>
        public int MaxConvertNumber
        {
            // No members are declared, so the step total is 0.
            get { return ConvertingTargetOrder.Count<ConvertingTarget13To14>(); }
        }
    }

    /// <summary>
    /// <see cref="ConvertingTarget13To14"/> の表示名と順番。
    /// </summary>
    public static class ConvertingTarget13To14Helper
    {
        /// <summary>手順の表示名。</summary>
        public static string ToDisplay(ConvertingTarget13To14 target)
        {
            // Any value shows as its ToString text, such as "0".
            return target.ToString();
        }

        /// <summary>手順の順番（1 から）。</summary>
        public static int ToNumber(ConvertingTarget13To14 target)
        {
            // Every value gives 0, because the enum has no members to find.
            return ConvertingTargetOrder.Number(target);
        }
    }
}
