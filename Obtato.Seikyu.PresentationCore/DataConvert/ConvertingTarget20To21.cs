/*
 * Reports progress through the version 20 to 21 conversion, the longest sequence here at nine
 * steps, running from settings through customers, forms, images and products to layouts. The event
 * argument carries the current step and the total, and the helper provides the display name and
 * 1-based position for progress text.
 */
using System;

namespace Obtato.Seikyu.PresentationCore.DataConvert
{
    /// <summary>
    /// バージョン 20 から 21 への変換の手順。値の並びが変換の順序。
    /// </summary>
    public enum ConvertingTarget20To21
    {
        /// <summary>設定。</summary>
        Setting,
        /// <summary>得意先。</summary>
        Customer,
        /// <summary>帳票。</summary>
        Form,
        /// <summary>帳票の履歴。</summary>
        FormHistory,
        /// <summary>テンプレート。</summary>
        FormTemplate,
        /// <summary>画像。</summary>
        Image,
        /// <summary>商品。</summary>
        TmpProduct,
        /// <summary>税率区分。</summary>
        TaxRateType,
        /// <summary>レイアウト。</summary>
        LayoutTemplate,
    }

    /// <summary>
    /// バージョン 20 のデータを変換しているときの進捗の引数。
    /// </summary>
    public class Converting20EventArgs : EventArgs
    {
        public Converting20EventArgs(ConvertingTarget20To21 target)
        {
            ConvertingTarget20To21 = target;
        }

        /// <summary>変換中の手順。</summary>
        public ConvertingTarget20To21 ConvertingTarget20To21 { get; private set; }

        /// <summary>変換元のバージョン。</summary>
        public string SeikyuMajorVersion
        {
            get { return "20"; }
        }

        /// <summary>手順の総数。</summary>
        public int MaxConvertNumber
        {
            // Nine members are declared, so this is 9.
            get { return ConvertingTargetOrder.Count<ConvertingTarget20To21>(); }
        }
    }

    /// <summary>
    /// <see cref="ConvertingTarget20To21"/> の表示名と順番。
    /// </summary>
    public static class ConvertingTarget20To21Helper
    {
        /// <summary>手順の表示名。</summary>
        public static string ToDisplay(ConvertingTarget20To21 target)
        {
            // The member TmpProduct is shown as 商品, the same text other conversions use for
            // product steps. Any value without a case shows as its ToString text.
            switch (target)
            {
                case ConvertingTarget20To21.Setting:
                    return "設定";
                case ConvertingTarget20To21.Customer:
                    return "得意先";
                case ConvertingTarget20To21.Form:
                    return "帳票";
                case ConvertingTarget20To21.FormHistory:
                    return "帳票の履歴";
                case ConvertingTarget20To21.FormTemplate:
                    return "テンプレート";
                case ConvertingTarget20To21.Image:
                    return "画像";
                case ConvertingTarget20To21.TmpProduct:
                    return "商品";
                case ConvertingTarget20To21.TaxRateType:
                    return "税率区分";
                case ConvertingTarget20To21.LayoutTemplate:
                    return "レイアウト";
                default:
                    return target.ToString();
            }
        }

        /// <summary>手順の順番（1 から）。</summary>
        public static int ToNumber(ConvertingTarget20To21 target)
        {
            // Counting in declaration order, Setting is 1 and LayoutTemplate is 9, so FormTemplate
            // is reported as step 5 of 9.
            return ConvertingTargetOrder.Number(target);
        }
    }
}
