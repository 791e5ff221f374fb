namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    using Obtato.Seikyu.Model;
    using Obtato.Seikyu.Presentation.FormEdit.Arguments;

    /// <summary>
    /// 数値の書式を持つ部品
    /// </summary>
    public interface INumFormat
    {
        /// <summary>
        /// データ
        /// </summary>
        ValueWrapper<decimal?> Data { get; set; }

        /// <summary>
        /// 3桁ごとにカンマを付けるか
        /// </summary>
        bool IsDisplayComma { get; set; }

        /// <summary>
        /// 前に付ける記号
        /// </summary>
        NumberPrefix NumberPrefix { get; set; }

        /// <summary>
        /// 後に付ける記号
        /// </summary>
        NumberSuffix NumberSuffix { get; set; }

        /// <summary>
        /// 負の数の書式
        /// </summary>
        NegateFormat NumberNegate { get; set; }
    }
}
