/*
 * Reports progress through the version 18 to 19 conversion, whose five steps start with the tax
 * rate tables and end with layouts. The event argument names the current step and the total, and
 * the helper gives the step's display name and 1-based position.
 */
using System;

namespace Obtato.Seikyu.PresentationCore.DataConvert
{
    /// <summary>
    /// バージョン 18 から 19 への変換の手順。値の並びが変換の順序。
    /// </summary>
    public enum ConvertingTarget18To19
    {
        /// <summary>税率。</summary>
        TaxRateTable,
        /// <summary>税率区分。</summary>
        TaxRateTypeTable,
        /// <summary>課税区分。</summary>
        TaxTypeTable,
        /// <summary>商品。</summary>
        ProductInfo,
        /// <summary>レイアウト。</summary>
        LayoutTemplate,
    }

    /// <summary>
    /// バージョン 18 のデータを変換しているときの進捗の引数。
    /// </summary>
    public class Converting18EventArgs : EventArgs
    {
        public Converting18EventArgs(ConvertingTarget18To19 target)
        {
            ConvertingTarget18To19 = target;
        }

        /// <summary>変換中の手順。</summary>
        public ConvertingTarget18To19 ConvertingTarget18To19 { get; private set; }

        /// <summary>変換元のバージョン。</summary>
        public string SeikyuMajorVersion
        {
            get { return "18"; }
        }

        /// <summary>手順の総数。</summary>
        public int MaxConvertNumber
        {
            // Counts the five members, giving 5.
            get { return ConvertingTargetOrder.Count<ConvertingTarget18To19>(); }
        }
    }

    /// <summary>
    /// <see cref="ConvertingTarget18To19"/> の表示名と順番。
    /// </summary>
    public static class ConvertingTarget18To19Helper
    {
        /// <summary>手順の表示名。</summary>
        public static string ToDisplay(ConvertingTarget18To19 target)
        {
            // Each case returns the Japanese name in the member's summary; unmatched values fall
            // back to ToString.
            switch (target)
            {
                case ConvertingTarget18To19.TaxRateTable:
                    return "税率";
                case ConvertingTarget18To19.TaxRateTypeTable:
                    return "税率区分";
                case ConvertingTarget18To19.TaxTypeTable:
                    return "課税区分";
                case ConvertingTarget18To19.ProductInfo:
                    return "商品";
                case ConvertingTarget18To19.LayoutTemplate:
                    return "レイアウト";
                default:
                    return target.ToString();
            }
        }

        /// <summary>手順の順番（1 から）。</summary>
        public static int ToNumber(ConvertingTarget18To19 target)
        {
            // Positions follow declaration order, not the order of the switch: TaxRateTable is 1,
            // so ProductInfo is 4 of 5.
            return ConvertingTargetOrder.Number(target);
        }
    }
}
