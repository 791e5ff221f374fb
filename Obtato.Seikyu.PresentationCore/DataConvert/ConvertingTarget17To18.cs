/*
 * Reports progress through the version 17 to 18 conversion, whose five table and setting steps run
 * in declaration order. The event argument carries the current step and the step total, and the
 * helper supplies each step's display name and 1-based position.
 */
using System;

namespace Obtato.Seikyu.PresentationCore.DataConvert
{
    /// <summary>
    /// バージョン 17 から 18 への変換の手順。値の並びが変換の順序。
    /// </summary>
    public enum ConvertingTarget17To18
    {
        /// <summary>課税区分。</summary>
        TaxTable,
        /// <summary>税率区分。</summary>
        TaxRateTypeTable,
        /// <summary>税率。</summary>
        TaxRateTable,
        /// <summary>帳票。</summary>
        FormTable,
        /// <summary>設定。</summary>
        Setting,
    }

    /// <summary>
    /// バージョン 17 のデータを変換しているときの進捗の引数。
    /// </summary>
    public class Converting17EventArgs : EventArgs
    {
        public Converting17EventArgs(ConvertingTarget17To18 target)
        {
            ConvertingTarget17To18 = target;
        }

        /// <summary>変換中の手順。</summary>
        public ConvertingTarget17To18 ConvertingTarget17To18 { get; private set; }

        /// <summary>変換元のバージョン。</summary>
        public string SeikyuMajorVersion
        {
            get { return "17"; }
        }

        /// <summary>手順の総数。</summary>
        public int MaxConvertNumber
        {
            // Five members are declared, so this is 5.
            get { return ConvertingTargetOrder.Count<ConvertingTarget17To18>(); }
        }
    }

    /// <summary>
    /// <see cref="ConvertingTarget17To18"/> の表示名と順番。
    /// </summary>
    public static class ConvertingTarget17To18Helper
    {
        /// <summary>手順の表示名。</summary>
        public static string ToDisplay(ConvertingTarget17To18 target)
        {
            // The names match the member summaries. A value with no case, such as one cast from 9,
            // shows as "9".
            switch (target)
            {
                case ConvertingTarget17To18.TaxTable:
                    return "課税区分";
                case ConvertingTarget17To18.TaxRateTypeTable:
                    return "税率区分";
                case ConvertingTarget17To18.TaxRateTable:
                    return "税率";
                case ConvertingTarget17To18.FormTable:
                    return "帳票";
                case ConvertingTarget17To18.Setting:
                    return "設定";
                default:
                    return target.ToString();
            }
        }

        /// <summary>手順の順番（1 から）。</summary>
        public static int ToNumber(ConvertingTarget17To18 target)
        {
            // TaxTable gives 1 and Setting gives 5, so FormTable is reported as step 4 of 5.
            return ConvertingTargetOrder.Number(target);
        }
    }
}
