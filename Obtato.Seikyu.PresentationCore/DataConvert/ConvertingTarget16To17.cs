/*
 * Reports progress through the version 16 to 17 conversion, whose five steps run in the order the
 * enum declares them. The event argument names the current step and its total, and the helper
 * gives each step's Japanese display name and 1-based position.
 */
using System;

namespace Obtato.Seikyu.PresentationCore.DataConvert
{
    /// <summary>
    /// バージョン 16 から 17 への変換の手順。値の並びが変換の順序。
    /// </summary>
    public enum ConvertingTarget16To17
    {
        /// <summary>帳票。</summary>
        FormInfo,
        /// <summary>税率区分。</summary>
        TaxRateType,
        /// <summary>商品。</summary>
        ProductInfo,
        /// <summary>税率。</summary>
        TaxRate,
        /// <summary>得意先。</summary>
        Customer,
    }

    /// <summary>
    /// バージョン 16 のデータを変換しているときの進捗の引数。
    /// </summary>
    public class Converting16EventArgs : EventArgs
    {
        public Converting16EventArgs(ConvertingTarget16To17 target)
        {
            ConvertingTarget16To17 = target;
        }

        /// <summary>変換中の手順。</summary>
        public ConvertingTarget16To17 ConvertingTarget16To17 { get; private set; }

        /// <summary>変換元のバージョン。</summary>
        public string SeikyuMajorVersion
        {
            get { return "16"; }
        }

        /// <summary>手順の総数。</summary>
        public int MaxConvertNumber
        {
            // Counts every member, so this is 5, and it grows when a member is added.
            get { return ConvertingTargetOrder.Count<ConvertingTarget16To17>(); }
        }
    }

    /// <summary>
    /// <see cref="ConvertingTarget16To17"/> の表示名と順番。
    /// </summary>
    public static class ConvertingTarget16To17Helper
    {
        /// <summary>手順の表示名。</summary>
        public static string ToDisplay(ConvertingTarget16To17 target)
        {
            // Each case returns the name in the matching member's summary. A member added without
            // a case still shows, through the default, as its identifier.
            switch (target)
            {
                case ConvertingTarget16To17.FormInfo:
                    return "帳票";
                case ConvertingTarget16To17.TaxRateType:
                    return "税率区分";
                case ConvertingTarget16To17.ProductInfo:
                    return "商品";
                case ConvertingTarget16To17.TaxRate:
                    return "税率";
                case ConvertingTarget16To17.Customer:
                    return "得意先";
                default:
                    return target.ToString();
            }
        }

        /// <summary>手順の順番（1 から）。</summary>
        public static int ToNumber(ConvertingTarget16To17 target)
        {
            // The position follows declaration order: FormInfo is 1 and Customer is 5, so TaxRate
            // shows as step 4 of 5.
            return ConvertingTargetOrder.Number(target);
        }
    }
}
